/*
 * Shows a one-time character whose appearance is armed by a static flag before the scene loads;
 * Awake consumes the flag, so it appears once and otherwise starts hidden. Interacting runs a
 * scripted sequence: give Tinky extra AFK time if it exists, play the first dialogue, fade, play a
 * special screamer, play the second dialogue, then hide.
 */
using System.Collections;
using UnityEngine;

public class Phil : Interactable
{
    /// <summary>
    /// Reset in Awake, so setting it true affects only the next instance that wakes.
    /// </summary>
    public static bool spawnOnNextOccasion;

    public ExcelElement _dialogue;
    public ExcelElement _dialogue2;

    private void Awake()
    {
        if (spawnOnNextOccasion)
        {
            spawnOnNextOccasion = false;
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public override string GetDescription()
    {
        return "Phil";
    }

    public override void Interact()
    {
        // Disabling the component does not stop the coroutine started below.
        enabled = false;

        StartCoroutine(numerator());
    }

    IEnumerator numerator()
    {
        if (SysaNex.CoreAI.Tinky.instance)
        {
            SysaNex.CoreAI.Tinky.instance.AFK_Add(20);
        }

        Dialogue.Play(_dialogue);

        while (Dialogue.IsPlaying(_dialogue))
        {
            yield return null;
        }

        SysaNex.UI.ScreenOverlay.FadeIn(1f, false);

        // Slightly longer than the one-second fade, so the fade finishes before fading out.
        yield return new WaitForSeconds(1.01f);

        SysaNex.UI.ScreenOverlay.FadeOut(0.2f);

        ScreamerManager.Instance.PlaySpecialScreamer(Screamer.Never);

        while (ScreamerManager.Instance.isPlaying)
        {
            yield return null;
        }

        Dialogue.Play(_dialogue2);

        yield return new WaitForSeconds(4);

        gameObject.SetActive(false);
    }
}
