/*
 * Shows a skip-cutscene prompt whose slider displays hold progress, and fades the prompt out.
 * UpdateGUI fills the slider and keeps the prompt opaque while progress is positive. Update starts
 * a fade once the delay has passed and the slider is empty, the slider is full, or no cutscene is
 * playing. ResetGUI rearms it for the next cutscene.
 */
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;

public class SkipCutsceneGUI : MonoBehaviour
{
    public static SkipCutsceneGUI instance;
    public CanvasGroup _skipGroup;
    public Slider _skipSlider;
    [Space(10)]
    public float _fadeDelay;
    public float _fadeDuration;

    private bool stopUpdating;
    private bool showPrompt;
    private float fadeTimer;
    private float fadeDelay;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            // The GameObject is destroyed at the end of the frame, so the alpha and slider resets
            // below still run on the duplicate.
            Object.Destroy(gameObject);
        }
        else
        {
            instance = this;
        }

        _skipGroup.alpha = 0;
        _skipSlider.value = 0;
    }

    public void UpdateGUI(float progress)
    {
        if (stopUpdating)
            return;

        _skipSlider.value = progress;

        if (!showPrompt)
        {
            _skipGroup.alpha = 1f;
            // The first update shows the prompt fully and starts the delay before it may fade.
            fadeDelay = Time.time + _fadeDelay;
            showPrompt = true;
        }

        if (progress > 0)
        {
            _skipGroup.alpha = 1;
            fadeTimer = 0;
        }
    }

    public void ResetGUI()
    {
        _skipSlider.value = 0;
        fadeTimer = 0;
        fadeDelay = Time.time + _fadeDelay;

        stopUpdating = false;
        showPrompt = false;
    }

    private void Update()
    {

        if (!Cutscene.AreAnyPlaying())
        {
            // With no cutscene playing, the delay is cleared and updates stop, so the fade begins
            // at once.
            fadeDelay = 0.0f;
            stopUpdating = true;
        }

        if (_skipSlider.value >= _skipSlider.maxValue)
            stopUpdating = true;

        if (Time.time >= fadeDelay)
        {
            if (_skipSlider.value <= 0.0f || stopUpdating)
            {
                if (fadeTimer < _fadeDuration)
                {
                    fadeTimer += Time.deltaTime;
                    float t = Mathf.Clamp01(fadeTimer / _fadeDuration);
                    // The fade always runs from 1 to 0 over _fadeDuration; with 0.5 s, alpha is
                    // 0.5 after 0.25 s.
                    _skipGroup.alpha = Mathf.Lerp(1.0f, 0.0f, t);
                }
            }
        }
    }
}
