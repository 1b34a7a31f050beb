/*
 * Wraps Unity's time scale and pause state in static fields. Update multiplies the stored scale by
 * the component multiplier and by any per-frame modifiers, then writes Time.timeScale, or 0 while
 * paused. SetPaused switches haptics, the input layout and environment audio together. The pause
 * input toggles pause unless the pause-block count is positive or a frame block is still active.
 * PauseBlockScope pairs AddPauseBlock with PauseBlock.Dispose for use in using statements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public struct PauseBlock : IDisposable
{
    public void Dispose()
    {
        // Each dispose removes exactly one block, so one scope must be disposed once per
        // AddPauseBlock.
        GameTime.RemovePauseBlock();
    }
}

public class GameTime : MonoBehaviour
{
    public float _timeScaleMultiplier = 1.0f;

    private static bool isInitialized;
    private static float initialTimeScale;
    private static int stopTimeFrame;
    private static float timeScale;
    public static float deltaTime;
    private static int frameCount;
    private static bool paused;
    private static int pauseBlockCount;
    private static int pauseBlockLastFrame;

    public static float TimeScale
    {
        // The getter returns the engine value, which reads 0 while paused even though the stored
        // scale is kept.
        get => Time.timeScale;

        set
        {
            // Values are clamped to 0–10, so setting 25 stores 10; a setter call made while paused
            // is applied on unpause.
            timeScale = Mathf.Clamp(value, 0f, 10.0f);

            if (!IsPaused)
                Time.timeScale = timeScale;
        }
    }

    public static float RealTime => Time.time;

    private static List<float> timeScaleMods = new List<float>();

    public static void SetTimescaleMultiplier(float t)
    {
        // Modifiers last one Update only, so a caller must re-add its factor every frame to keep
        // the effect.
        timeScaleMods.Add(t);
    }

    public static void StopTime()
    {
        stopTimeFrame = Time.frameCount;
    }

    public static int FrameCount => frameCount;

    public static bool IsPaused => paused;

    public static event Action<bool> OnGamePauseChanged;

    private void Awake()
    {
        // Static state survives scene reloads, so Awake resets the counters and reads the current
        // engine scale.
        timeScale = Time.timeScale;
        frameCount = 0;
        pauseBlockLastFrame = 0;
        pauseBlockCount = 0;
    }

    private void Update()
    {
        float evaluatedTimeScale = timeScale * _timeScaleMultiplier;
        for (int i = 0; i < timeScaleMods.Count; i++)
        {
            // Example: stored scale 1, multiplier 1 and modifiers 0.5 and 0.5 give 0.25 for this
            // frame; the list is then emptied.
            evaluatedTimeScale *= timeScaleMods[i];
        }
        timeScaleMods.Clear();
        Time.timeScale = IsPaused ? 0 : evaluatedTimeScale;
        deltaTime = Time.deltaTime;

        if (!paused)
        {
            // frameCount counts only unpaused frames, which is what PauseBlockFrame measures
            // against.
            frameCount += 1;
        }
    }

    private void Start()
    {
        SetPaused(false);

        InputManager.Instance.controls.UI.Pause.performed += SwitchPause;
    }

    private void OnDestroy()
    {
        // The static event outlives this component, so subscribers are dropped here rather than
        // carried into the next scene.
        OnGamePauseChanged = null;
    }

    private static void SwitchPause(InputAction.CallbackContext ctx)
    {
        // Example: if frameCount is 10 when PauseBlockFrame runs, the last blocked frame becomes
        // 11, and toggling is refused until two more unpaused Updates bring frameCount to 12.
        if (pauseBlockCount > 0 || frameCount <= pauseBlockLastFrame)
            return;

        SetPaused(!paused);
    }

    public static void SetPaused(bool newPaused, PauseMode mode = PauseMode.UserAction)
    {
        // Setting the same state again does nothing: there is no log, no layout change and no
        // event.
        if (paused == newPaused)
            return;

        Debug.Log($"Setting game pause to {newPaused}");

        paused = newPaused;

        if (newPaused)
        {
            InputSystem.PauseHaptics();
            InputManager.Instance.SetLayout(InputLayoutLayer.Pause, PlayerInputLayout.UI);
        }
        else
        {
            InputSystem.ResumeHaptics();
            InputManager.Instance.SetLayout(InputLayoutLayer.Pause, PlayerInputLayout.Invalid);
        }

        AudioSystem.SetEnvironmentPause(newPaused);
        // This restores the stored scale without modifiers; the next Update recomputes the full
        // product.
        Time.timeScale = newPaused ? 0 : timeScale;

        // Pauses of other modes change state silently, without notifying OnGamePauseChanged
        // listeners.
        if(mode == PauseMode.UserAction)
            OnGamePauseChanged?.Invoke(newPaused);
    }

    public static void AddPauseBlock()
    {
        Debug.Log("Adding pause block");
        pauseBlockCount++;
    }

    public static void RemovePauseBlock()
    {
        // The count never drops below zero, so extra removals are harmless no-ops.
        if (pauseBlockCount == 0)
            return;

        Debug.Log("Removing pause block");
        pauseBlockCount--;
    }

    public static void ClearPauseBlock()
    {
        pauseBlockCount = 0;
    }

    public static PauseBlock PauseBlockScope()
    {
        AddPauseBlock();
        // The returned struct carries no state; its only effect is that its Dispose removes one
        // block.
        return default;
    }

    public static void PauseBlockFrame()
    {
        pauseBlockLastFrame = frameCount+1;
    }

}
