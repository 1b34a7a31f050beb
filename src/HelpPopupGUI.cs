/*
 * Shows a single on-screen hint. Show sets the text, a timeout and an optional done condition.
 * Update keeps the popup fading in while time remains and the condition is false; otherwise it
 * fades the popup out and clears both. The alpha is eased with SmoothStep.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HelpPopupGUI : MonoBehaviour
{
    private static HelpPopupGUI instance;

    float currentTimeout;
    Func<bool> currentDoneFunc;

    public CanvasGroup group;
    public TMP_Text text;

    public float fadeInTime;
    public float defaultTimeout;

    int textIndex;
    float popupAlpha;

    private void Awake()
    {
        // A second copy only logs a warning; it still runs Update on its own group.
        if (instance)
        {
            Debug.LogWarning("HelpPopupGUI already exists");
        }
        else
        {
            instance = this;
        }

        popupAlpha = 0;
    }

    private void Update()
    {
        currentTimeout -= Time.deltaTime;
        bool isPlaying = currentTimeout > 0;

        // Checked every frame; once it returns true, the hint ends even with time left.
        if (currentDoneFunc != null && currentDoneFunc())
        {
            isPlaying = false;
        }
        if (isPlaying)
        {
            // fadeInTime sets both directions: 0.5 takes half a second to go fully in or out.
            popupAlpha += Time.deltaTime * (1f / fadeInTime);
        }
        else
        {
            popupAlpha -= Time.deltaTime * (1f / fadeInTime);
            // Both are cleared so a finished hint can't come back; showing it again needs a new
            // Show call.
            currentTimeout = 0;
            currentDoneFunc = null;
        }

        popupAlpha = UnityEngine.Mathf.Clamp01(popupAlpha);
        group.alpha = UnityEngine.Mathf.SmoothStep(0, 1, popupAlpha);
    }

    void ShowImpl(string hintText, float timeout = -1, Func<bool> isDone = null)
    {
        text.text = hintText;
        // Any negative timeout, including the default -1, picks defaultTimeout; a timeout of 0
        // ends the hint on the next Update.
        currentTimeout = timeout < 0 ? defaultTimeout : timeout;
        currentDoneFunc = isDone;
    }

    public static void Show(string hintText, float timeout = -1, Func<bool> isDone = null)
    {
        if (!instance)
        {
            Debug.LogError("No hint popup gui on scene!");
            return;
        }

        instance.ShowImpl(hintText, timeout, isDone);
    }
}
