/*
 * Shows the setup screen when the settings file was missing, or always in the editor, and plays
 * its slides in order. Each slide fades in, holds, fades out and is hidden, and the last one stays
 * on screen. Otherwise the setup canvas is hidden and the menu loads with a fade.
 * GameTime.PauseBlockFrame is called every frame while this runs.
 */
using System;
using Cysharp.Threading.Tasks;
using STR;
using UnityEngine;
using UnityEngine.UI;

public class InitialSetupScreen : MonoBehaviour
{
    [Serializable]
    public struct Slide
    {
        public float holdTime;
        public CanvasGroup group;
    }
    public float _slideFadeInTime;
    public float _slideFadeOutTime;
    public Slide[] _slides;
    public Image _foreground;
    public Canvas _setupCanvas;

    private void Start()
    {
        if (GameState.wasMissingSettingsFile || Application.isEditor)
        {
            _setupCanvas.gameObject.SetActive(true);
            FadeOut().Forget();
        }
        else
        {
            _setupCanvas.gameObject.SetActive(false);
            GameSceneManager.LoadScenesWithFade(GameLevel.Menu, 1f, 1f).Forget();
        }
    }

    private void Update()
    {
        GameTime.PauseBlockFrame();
    }

    private async UniTask FadeOut()
    {
        // All slides start hidden so only the current one shows.
        foreach (var item in _slides)
            item.group.gameObject.SetActive(false);

        for (int i = 0; i < _slides.Length; i++)
        {
            var c = _slides[i];
            c.group.gameObject.SetActive(true);
            c.group.alpha = 0;

            float t = 0;
            // Fade-in uses GameTime.deltaTime at 1/_slideFadeInTime per second, so 0.5 takes half
            // a second.
            while (t < 1)
            {
                c.group.alpha = t;
                t += GameTime.deltaTime * (1f / _slideFadeInTime);
                await UniTask.Yield();
            }

            // The last slide stays on screen with no hold or fade-out.
            if (i != _slides.Length - 1)
            {
                await UniTask.Delay(TimeSpan.FromSeconds(c.holdTime));
            }
            else
            {
                break;
            }

            // Fade-out starts from wherever t ended the fade-in, just at or above 1, and steps
            // down at 1/_slideFadeOutTime per second.
            while (t > 0)
            {
                c.group.alpha = t;
                t -= GameTime.deltaTime * (1f / _slideFadeOutTime);
                await UniTask.Yield();
            }

            // Hidden after fading so the next slide shows alone.
            c.group.gameObject.SetActive(false);
        }


    }
}
