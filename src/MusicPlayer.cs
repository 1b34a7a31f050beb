/*
 * Keeps one music event requested on a channel for as long as an optional audio property matches a
 * value. Every frame where the condition holds, it calls AudioSystem.PlayMusic, which keeps that
 * channel's track alive. If randomizing is on, it moves the track to a random point each time its
 * channel becomes active, except the first time.
 */
using System.Collections;
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
    /// <summary>
    /// When this is set, the track is requested only while the property, truncated to int, equals
    /// _conditionValue.
    /// </summary>
    public PropertyName _conditionName;
    public int _conditionValue;
    public MusicChannel _channel;
    public FMODUnity.EventReference _musicEvent;

    public bool _randomizeTimelinePosition;

    private bool playedBefore;

    private IEnumerator Start()
    {
        if(!_randomizeTimelinePosition)
        {
            yield break;
        }

        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        // The loop continues until this component is destroyed.
        while(this)
        {
            yield return wait;

            AudioSystem audio = AudioSystem.instance;

            // End of frame comes after AudioSystem.LateUpdate in the same frame, so a channel
            // switch recorded there matches the current frame count.
            if(audio && audio.lastFrameChangedChannel == GameTime.FrameCount && audio.activeChannel == _channel)
            {
                Debug.Log($"MUSIC TRACK {name} STARTED PLAYING");

                if (playedBefore)
                {
                    // If the user attempted to play this track before, we
                    // randomize it's timeline position.
                    // This helps get some variation from the music

                    ref readonly var musicTrack = ref AudioSystem.MusicTrack(_channel);

                    musicTrack.fmodEvent.getDescription(out FMOD.Studio.EventDescription desc);
                    desc.getLength(out int ms);
                    // The timeline position is picked uniformly from 0 to just under the event
                    // length, in milliseconds.
                    int s = UnityEngine.Random.Range(0, ms);

                    musicTrack.fmodEvent.setTimelinePosition(s);
                }

                playedBefore = true;
            }
        }
    }

    void Update()
    {
        if (!PropertyName.IsNullOrEmpty(_conditionName) && 
            (int)AudioSystem.ReadAudioProperty(_conditionName) != _conditionValue)
        {
            return;
        }
            
        // Time 0 keeps the track alive only for this frame. If the condition fails and requests
        // stop, AudioSystem releases the track in the next LateUpdate.
        AudioSystem.PlayMusic(_channel, _musicEvent, 0f);
    }
}
