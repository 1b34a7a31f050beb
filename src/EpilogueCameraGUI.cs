/*
 * Shows a camera-style hh:mm:ss timestamp. It starts from the hours, minutes and seconds set in
 * the inspector and counts up each frame. Public methods can add time to it, stop the count, or
 * rewind it to zero over _rewindTime seconds.
 */
using System;
using System.Globalization;
using Cysharp.Threading.Tasks;
using STR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EpilogueCameraGUI : MonoBehaviour
{
    private bool isRewinding;
    private bool stopTheCount;
    private float cameraTime;
    private float rewindSpeed;

    public int _initialHours;
    public int _initialMinutes;
    public int _initialSeconds;
    public Canvas _cameraCanvas;
    public TMP_Text _timeMarkText;
    public float _rewindTime;

    private void Awake()
    {
        cameraTime = _initialHours * 3600 + _initialMinutes * 60 + _initialSeconds;
        // Turns the object off and back on two frames later; Forget runs this without waiting for
        // it.
        weirdHack().Forget();
    }

    private async UniTask weirdHack()
    {
        gameObject.SetActive(false);
        await UniTask.Yield();
        await UniTask.Yield();
        gameObject.SetActive(true);
    }

    private void Update()
    {

        if (isRewinding)
        {
            // Rewinding uses GameTime.deltaTime while counting up uses Time.deltaTime; the clamp
            // keeps the time from going below zero.
            cameraTime -= rewindSpeed * GameTime.deltaTime;
            cameraTime = Mathf.Max(0, cameraTime);
        }
        else if (!stopTheCount)
        {
            cameraTime += Time.deltaTime;
        }

        var time = TimeSpan.FromSeconds(cameraTime);
        // For example, 3725 seconds shows as "01:02:05"; hh is only the hours part, so whole days
        // are not shown.
        _timeMarkText.text = time.ToString(@"hh\:mm\:ss");
    }

    /// <summary>
    /// Takes minutes and seconds split by an underscore, parsed in invariant culture: "2_30" adds
    /// 150 seconds. Both parts must be present.
    /// </summary>
    public void AddCameraTime(string minutes_seconds)
    {
        var minSec = minutes_seconds.Split("_", StringSplitOptions.RemoveEmptyEntries);
        float seconds = float.Parse(minSec[0], NumberStyles.Float, CultureInfo.InvariantCulture) * 60;
        seconds += float.Parse(minSec[1], NumberStyles.Float, CultureInfo.InvariantCulture);

        cameraTime += seconds;
    }

    public void BeginRewind()
    {
        // Chosen so the current time reaches zero in _rewindTime seconds: 600 s with a _rewindTime
        // of 5 rewinds at 120 per second.
        rewindSpeed = cameraTime / _rewindTime;
        isRewinding = true;
    }

    public void LoadMenu() => GameSceneManager.LoadScenesWithFade(GameLevel.Menu, 
        1f, 
        1f).Forget();

    public void STOP_THE_COUNT() => stopTheCount = true;
}
