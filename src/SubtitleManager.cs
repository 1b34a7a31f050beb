/*
 * Plays a Subtitle asset line by line on a single TMP text. PlaySubtitle shows the first line and
 * starts its timer. Update moves to the next line each time a line's DelayBeforeContinue runs out,
 * and clears the text after the last line. The static Instance holds the first manager to wake.
 */
using System;
using TMPro;
using UnityEngine;

[CreateAssetMenu(menuName = "STR/Subtitle")]
public class Subtitle : ScriptableObject
{
    [Serializable]
    public struct Texts
    {
        [TextArea]
        public string Text;
        public string Character;
        public Color CharacterColor;
        public float DelayBeforeContinue;
    }

    public Texts[] Textos;
}

public class SubtitleManager : MonoBehaviour
{
    public static SubtitleManager Instance { get; private set; }

    public TMP_Text SubtitlesTMP;
    private Subtitle currentSubtitles = null;

    private int currentLine = 0; 
    private float currentLineTimer = 0; 

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // Destroy(this) removes only this duplicate component, not its GameObject.
            Destroy(this);
        }
        else
        {
            Instance = this;
        }

        SubtitlesTMP.text = "";
    }

    private void Update()
    {
        if (Time.time > currentLineTimer)
        {
            // The timer has usually expired while idle, so this null check is what keeps an idle
            // manager from doing anything.
            if (currentSubtitles == null) return;

            currentLine++;

            if (currentLine >= currentSubtitles.Textos.Length)
            {
                currentSubtitles = null;
                SubtitlesTMP.text = "";
            }
            else
            {
                currentLineTimer = Time.time + currentSubtitles.Textos[currentLine].DelayBeforeContinue;

                // The colour becomes an RRGGBB hex string for the TMP rich-text color tag that
                // wraps the speaker name.
                string hexCharColor = ColorUtility.ToHtmlStringRGB(currentSubtitles.Textos[currentLine].CharacterColor);

                // An entry with empty Text blanks the screen for its delay, which leaves a pause
                // between lines.
                if (currentSubtitles.Textos[currentLine].Text == "") SubtitlesTMP.text = "";
                else SubtitlesTMP.text = "<color=#" + hexCharColor + ">" + currentSubtitles.Textos[currentLine].Character + "</color>: " + currentSubtitles.Textos[currentLine].Text;
            }
        }
    }

    public void StopSubtitles()
    {
        currentSubtitles = null;
        SubtitlesTMP.text = "";
    }

    public void PlaySubtitle(Subtitle subtitles)
    {
        currentSubtitles = subtitles;

        currentLine = 0;
        currentLineTimer = Time.time + currentSubtitles.Textos[currentLine].DelayBeforeContinue;

        string hexCharColor = ColorUtility.ToHtmlStringRGB(currentSubtitles.Textos[currentLine].CharacterColor);

        if (currentSubtitles.Textos[currentLine].Text == "") SubtitlesTMP.text = "";
        else SubtitlesTMP.text = "<color=#" + hexCharColor + ">" + currentSubtitles.Textos[currentLine].Character + "</color>: " + currentSubtitles.Textos[currentLine].Text;
    }
}
