/*
 * Drives the pause screen in two ways. GameTime's pause event shows or hides PausePanel and starts
 * or stops a pause ambience. The static ChangePauseStatus action toggles pause directly through
 * time scale, cursor and the sound bus, unless ChangeAbilityToPause has toggled pausing off.
 * Handlers are attached in OnEnable and detached in OnDisable, so only enabled Pause objects
 * respond.
 */
using Cysharp.Threading.Tasks;
using FMOD.Studio;
using STR;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Pause : MonoBehaviour
{
    private int lastFrameBlockedPause;
    public static Pause instance;
    private EventInstance pauseAmbient;
    public GameObject PausePanel;
    public FMODUnity.EventReference _pauseAmbient;
    public bool isPaused;
    private bool pauseBlocked;
    private float delay;
    public static System.Action ChangePauseStatus;
    public static System.Action ChangeAbilityToPause;

    private void OnEnable()
    {
        ChangePauseStatus += ChangeIsPaused;
        ChangeAbilityToPause += ChangePauseBlocked;
        GameTime.OnGamePauseChanged += OnPauseChanged;
    }

    private void OnDisable()
    {
        ChangePauseStatus -= ChangeIsPaused;
        ChangeAbilityToPause -= ChangePauseBlocked;
        GameTime.OnGamePauseChanged -= OnPauseChanged;
        if (pauseAmbient.isValid())
        {
            pauseAmbient.stop(STOP_MODE.ALLOWFADEOUT);
        }
    }

    private void OnPauseChanged(bool pause)
    {
        PausePanel.SetActive(pause);
        if (pause)
        {
            // A new ambience instance is made on each pause and released on resume. Resetting it
            // to default makes isValid false, so OnDisable skips the stop.
            pauseAmbient = FMODUnity.RuntimeManager.CreateInstance(_pauseAmbient);
            pauseAmbient.start();
        }
        else
        {
            pauseAmbient.stop(STOP_MODE.ALLOWFADEOUT);
            pauseAmbient.release();
            pauseAmbient = default;
        }
    }

    public void LoadMenu()
    {
        GameSceneManager.LoadScenesWithFade(GameLevel.Menu).Forget();
    }

    public void Continue()
    {
        GameTime.SetPaused(false, PauseMode.UserAction);
    }

    void ChangePauseBlocked()
    {
        delay = Time.time + 0.1f;
        // Each invocation flips the block, so blocking and unblocking calls must come in pairs.
        pauseBlocked = !pauseBlocked;
    }

    void ChangeIsPaused()
    {
        if (pauseBlocked)
        {
            return;
        }
        isPaused = !isPaused;
        PausePanel.SetActive(isPaused);
        if (isPaused)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            // A time scale of zero freezes scaled time; resuming sets it back to exactly 1.
            Time.timeScale = 0;
            AudioSystem.soundBus.setPaused(true);
        }
        else
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            Time.timeScale = 1.0f;
            AudioSystem.soundBus.setPaused(false);
        }
    }
}
