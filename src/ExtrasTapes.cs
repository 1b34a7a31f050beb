/*
 * Plays a list of video clips through the VideoPlayer on the same object, with play, pause and
 * restart controls, and next and previous buttons that hide at either end of the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

public class ExtrasTapes : MonoBehaviour
{
    public List<VideoClip> _videos;
    public GameObject _nextButton;
    public GameObject _prevButton;

    private VideoPlayer player;
    private int videoIndex;

    private void Start()
    {
        player = GetComponent<VideoPlayer>();

        _prevButton.SetActive(false);

        // The first clip is loaded but stopped, so nothing plays until Play is called.
        player.clip = _videos[0];
        player.Stop();
    }

    public void Play()
    {
        player.Play();
    }

    public void Pause()
    {
        player.Pause();
    }

    public void Restart()
    {
        // Rewinding to frame 0 before Play makes a newly assigned clip start from its beginning.
        player.frame = 0;
        player.Play();
    }

    public void NextVideo()
    {
        videoIndex++;
        _prevButton.SetActive(true);

        if (videoIndex >= _videos.Count - 1)
        {
            _nextButton.SetActive(false);
        }

        player.clip = _videos[videoIndex];
        Restart();
    }

    public void PrevVideo()
    {
        videoIndex--;
        _nextButton.SetActive(true);

        if (videoIndex <= 0)
        {
            _prevButton.SetActive(false);
        }

        player.clip = _videos[videoIndex];
        Restart();
    }
}
