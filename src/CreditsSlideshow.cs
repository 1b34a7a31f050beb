/*
 * Plays the credits as a chain of child slides, each swapped in at the peak of a post-processing
 * transition. CreditsSlideshow blocks pausing for the run. For each slide it fades the volume
 * weight in, switches slides, fades the weight out and holds. Dev slides take their name from the
 * slideshow's shared pool when enabled.
 */
using FMODUnity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class CreditsSlide : MonoBehaviour
{
    public bool dev;
    public TMPro.TMP_Text dev_txt;
    public float _holdTime;

    void OnEnable()
    {
        if (dev)
        {
            // Each dev slide takes a random name out of a working copy of the shared list, so no
            // name repeats until every name has been used; the copy is then refilled.
            CreditsSlideshow slideshow = GetComponentInParent<CreditsSlideshow>();
            if (slideshow._devPool == null || slideshow._devPool.Count == 0)
                slideshow._devPool = new List<string>(slideshow._devs);
            List<string> devs = slideshow._devPool;
            int index = UnityEngine.Random.Range(0, devs.Count);
            dev_txt.text = devs[index];
            devs.RemoveAt(index);
        }
    }
}

public class CreditsSlideshow : MonoBehaviour
{
    [NonSerialized] public bool isPlaying;

    public bool _startOnAwake;
    [NonSerialized] public CreditsSlide[] _slides;

    public PostProcessVolume _transitionEffectVolume;
    [SysaNex.AnimationCurveLimit] public AnimationCurve _transitionCurve;
    public float _fadeInTime;
    public float _fadeOutTime;

    public EventReference _changeSlideSoundRef;

    /// <summary>
    /// This is an editor estimate set by OnValidate; for example, three slides holding 4 s with 1 s
    /// fades give 3 × (4 + 1 + 1) = 18 s.
    /// </summary>
    public float out_CreditsTime;

    public List<string> _devs;
    [NonSerialized] internal List<string> _devPool;

    IDisposable _pauseBlock;

    void OnDisable()
    {
        ReleasePauseBlock();
    }

    private void ReleasePauseBlock()
    {
        if (_pauseBlock != null)
        {
            _pauseBlock.Dispose();
            _pauseBlock = null;
        }
    }

    void OnValidate()
    {
        out_CreditsTime = 0;
        CreditsSlide[] slides = GetComponentsInChildren<CreditsSlide>(true);
        for (int i = 0; i < slides.Length; i++)
        {
            out_CreditsTime += slides[i]._holdTime + _fadeInTime + _fadeOutTime;
        }
    }

    void Start()
    {
        // Inactive slides are included because Slideshow hides every slide before showing them one
        // at a time.
        _slides = GetComponentsInChildren<CreditsSlide>(true);
        if (_startOnAwake)
            BeginSlideShow();
    }

    public void BeginSlideShow()
    {
        // Stopping the running coroutine and releasing its block first keeps a restart from
        // running two slideshows at once.
        StopAllCoroutines();
        ReleasePauseBlock();
        StartCoroutine(Slideshow());
    }

    IEnumerator Slideshow()
    {
        // Pausing is blocked for the whole slideshow; a stopped coroutine is not disposed, so
        // BeginSlideShow and OnDisable release the block through _pauseBlock.
        using (_pauseBlock = GameTime.PauseBlockScope())
        {
            isPlaying = true;
            _transitionEffectVolume.weight = 0;
            for (int i = 0; i < _slides.Length; i++)
            {
                _slides[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < _slides.Length; i++)
            {
                CreditsSlide slide = _slides[i];

                if (i > 0)
                {
                    RuntimeManager.PlayOneShot(_changeSlideSoundRef);
                }

                // Fade in
                float fadeIn = 0;
                while (fadeIn < 1)
                {
                    _transitionEffectVolume.weight = _transitionCurve.Evaluate(fadeIn);
                    // Progress grows by game time over the fade length; a zero fade time ends the
                    // fade after a single frame.
                    fadeIn += GameTime.deltaTime * (1 / _fadeInTime);
                    yield return null;
                }

                // Switch
                if (i > 0)
                    _slides[i - 1].gameObject.SetActive(false);
                slide.gameObject.SetActive(true);

                // Fade out
                float fadeOut = 1;
                while (fadeOut > 0)
                {
                    _transitionEffectVolume.weight = _transitionCurve.Evaluate(fadeOut);
                    fadeOut -= GameTime.deltaTime * (1 / _fadeOutTime);
                    yield return null;
                }
                // The loop exits with fadeOut at or below zero, so the curve is sampled once more
                // there to settle the volume weight.
                _transitionEffectVolume.weight = _transitionCurve.Evaluate(fadeOut);

                // Hold
                yield return new WaitForSeconds(slide._holdTime);
            }
            isPlaying = false;
            // The using block still disposes the block it took at entry; clearing the field stops
            // ReleasePauseBlock from disposing it a second time.
            _pauseBlock = null;
        }
    }
}
