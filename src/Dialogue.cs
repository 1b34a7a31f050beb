/*
 * Types dialogue lines into a TextMeshPro label one character at a time, with a single active
 * instance doing the work. Play resets the row index and calls NextLine. NextLine skips rows whose
 * #CONTROL cell is empty, reads that row's timing columns and passes its localized text to
 * ParseDialogueLine. ParseDialogueLine builds a delay for each character and sets the label text
 * with nothing visible. LateUpdate spends the time that builds up on those delays, raising
 * maxVisibleCharacters and playing the speaker's voice. Once the line is fully shown and timeAdd
 * has passed, it calls NextLine again; a charIndex of -1 means nothing is playing.
 */
using System;
using System.Text;
using Cysharp.Threading.Tasks;
using FMOD.Studio;
using FMODUnity;
using STR;
using TMPro;
using UnityEngine;

public class Dialogue : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; later copies disable themselves, and the static methods return early
    /// while this is null.
    /// </summary>
    private static Dialogue instance;

    /// <summary>
    /// Time saved toward the next character's typeTime; what is left over carries on to the
    /// following characters, so several can appear in one frame.
    /// </summary>
    private float characterTime;
    private ExcelElement currentDialogue;
    private float currentDialogueDelay;
    /// <summary>
    /// Index into lineInfo.chars of the next character to reveal; -1 means idle, and LateUpdate
    /// then returns at once.
    /// </summary>
    private int charIndex;
    /// <summary>
    /// Row of currentDialogue being shown; Play sets it to -1 so the increment in NextLine lands on
    /// row 0.
    /// </summary>
    private int paragraphIndex;

    private DialogueLineInfo lineInfo;

    public TMP_Text _text;
    public TMP_Text _characterText;

    [System.Serializable]
    public struct FloatMacro
    {
        public string macro;
        public float value;
    }

    /// <summary>
    /// Named pause values that a |name| marker or a timing cell may use in place of a number; names
    /// match without regard to case.
    /// </summary>
    public FloatMacro[] _macros;
    public float _punctuationPause;
    public float _defaultPause;
    [Space]
    public float _defaultTypingSpeed;
    public ExcelElement _testText;

    /// <summary>
    /// Returned by Next and Prev past either end of a string; the parsers stop when they read it.
    /// </summary>
    const char cnull = '\0';

    private void Awake()
    {
        if (instance)
        {
            gameObject.SetActive(false);
            Debug.Log("Dialogue player instance already exists, disabling", this);
            return;
        }
        // Buffers made once here; ParseDialogueLine only makes new ones when these are null.
        lineInfo.text = new StringBuilder(512);
        lineInfo.chars = new ManagedUnsafeList<DialogueChar>(512);
        _text.text = "";
        _characterText.text = "";
        instance = this;

        charIndex = -1;
    }

    private void LateUpdate()
    {
        if (charIndex < 0)
            return;

        // The delay given to Play counts down first, and no time builds up toward typing until it
        // reaches zero.
        if (currentDialogueDelay > 0)
        {
            currentDialogueDelay -= Time.smoothDeltaTime;
            return;
        }

        characterTime += Time.smoothDeltaTime;
        bool anyTyping = false;

        //while text is still visible
        bool canGoToNextLine = charIndex >= lineInfo.chars.Length || !(_text.maxVisibleCharacters < _text.textInfo.characterCount);
        while (!canGoToNextLine && characterTime >= 0)
        {
            DialogueChar nextChar = lineInfo.chars[charIndex];

            // Stops when the saved time can't cover the next character. Example: delays of 0.05
            // and characterTime 0.12 reveal two characters and leave 0.02.
            if (characterTime < nextChar.typeTime)
                break;

            characterTime -= nextChar.typeTime;
            _text.maxVisibleCharacters++;
            charIndex++;

            anyTyping = true;
            // Stops once the label reports all of its characters visible.
            if (_text.maxVisibleCharacters >= _text.textInfo.characterCount)
            {
                break;
            }
        }

        _characterText.text = lineInfo.charInfo.name;
        _characterText.color = lineInfo.charInfo.color;

        //play audio with each char
        if (anyTyping)
        {
            // One voice one-shot for each frame in which at least one character appeared, not one
            // per character.
            RuntimeManager.PlayOneShot(lineInfo.charInfo.voice);
        }

        //if the text is all visible, just show for x long before going on to next line
        if (canGoToNextLine && characterTime > lineInfo.timeAdd)
        {
            NextLine();
        }
    }

    /// <summary>
    /// Moves to the next row with a non-empty #CONTROL cell, fills lineInfo from that row and
    /// parses its text; if no such row is left, it ends the dialogue and clears both labels.
    /// </summary>
    void NextLine()
    {
        if (!currentDialogue)
        {
            charIndex = -1;
            Debug.LogError("Next line called while no active dialogue??", this);
            return;
        }

        _characterText.text = "";
        characterTime = 0;
        charIndex = 0;
        paragraphIndex++;

        // Ends with break on the first usable row, or with paragraphIndex equal to length when
        // none is left.
        while (paragraphIndex < currentDialogue.length)
        {
            var control = currentDialogue.Read("#CONTROL", paragraphIndex);
            if (!string.IsNullOrEmpty(control))
            {
                lineInfo.element = currentDialogue;
                lineInfo.rowIndex = paragraphIndex;
                string text = currentDialogue.ReadLocalized(paragraphIndex, "MIS//EL");
                lineInfo.character = control;
                // Blank cells fall back to these defaults: #TIME 0 means no length limit,
                // #TIME_ADD means a 2.5 second hold, and #CHAR_SPEED uses _defaultTypingSpeed in
                // characters per second.
                lineInfo.timeLimit = ParseOrDefault(currentDialogue.Read("#TIME", paragraphIndex), 0);
                lineInfo.timeAdd = ParseOrDefault(currentDialogue.Read("#TIME_ADD", paragraphIndex), 2.5f);
                lineInfo.charSpeed = ParseOrDefault(currentDialogue.Read("#CHAR_SPEED", paragraphIndex), _defaultTypingSpeed);

                // Has to run after timeLimit and timeAdd are set, because ParseDialogueLine scales
                // both of them to the limit.
                ParseDialogueLine(text, ref lineInfo);
                if (lineInfo.character.StartsWith("!"))
                {
                    //this is actually a label command, not a text command, instead of char name, we have a command
                    lineInfo.charInfo = default;
                    // Holds for the raw #TIME value instead of the scaled timeAdd.
                    lineInfo.timeAdd = lineInfo.timeLimit;
                    _characterText.text = "";
                }
                else
                {
                    Localization.GetCharacterInfo(lineInfo.character, out lineInfo.charInfo);
                }
                break;
            }
            else
                paragraphIndex++;
        }

        if (paragraphIndex >= currentDialogue.length)
        {
            charIndex = -1;
            currentDialogue = null;
            _text.text = "";
            _characterText.text = "";
            lineInfo.Clear();
        }
    }

    /// <summary>
    /// Starts element from its first usable row, replacing any dialogue already running; typing
    /// begins after delay seconds.
    /// </summary>
    public static void Play(ExcelElement element, float delay = 0)
    {
        if (!instance)
        {
            return;
        }

        if (!element)
        {
            Debug.LogError("Can't play null dialogue", instance);
            return;
        }
        instance.currentDialogueDelay = delay;
        instance.currentDialogue = element;
        // -1 so that the increment in NextLine starts on row 0.
        instance.paragraphIndex = -1;
        instance.NextLine();
    }

    /// <summary>
    /// Ends the current dialogue at once and blanks both labels.
    /// </summary>
    public static void StopAllDialogue()
    {
        if (!instance)
            return;

        instance.currentDialogue = null;
        instance.charIndex = -1;
        instance._text.text = "";
        instance._characterText.text = "";
        instance.lineInfo.Clear();
    }

    public static DialogueLineInfo GetCurrentLineInfo()
    {
        if (!instance)
        {
            return default;
        }
        return instance.lineInfo;
    }

    /// <summary>
    /// With no argument, reports whether any row is loaded; otherwise reports whether that element
    /// is the loaded one. It reads lineInfo.element, which NextLine sets.
    /// </summary>
    public static bool IsPlaying(ExcelElement dialogue = null)
    {
        if (dialogue == null)
            return instance.lineInfo.element != null;
        return instance.lineInfo.element == dialogue;
    }

    /// <summary>
    /// Walks the raw line once. It builds the string given to TMP, keeping rich-text tags, and one
    /// DialogueChar with its typing delay for each shown character. It then scales the delays to
    /// fit timeLimit. A |value| marker sets the delay of the character right after it.
    /// </summary>
    private void ParseDialogueLine(string line, ref DialogueLineInfo info)
    {
        if (info.text == null)
            info.text = new StringBuilder();
        if (info.chars == null)
            info.chars = new ManagedUnsafeList<DialogueChar>(64);

        info.text.Clear();
        info.chars.Clear();

        var charList = info.chars;
        StringBuilder visibleText = new StringBuilder();
        StringBuilder textWithControl = new StringBuilder();

        // Seconds per character: a charSpeed of 20 gives 0.05.
        float normalChar = 1f / info.charSpeed;

        float totalTime = 0;

        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];

            //ignore rich text tags
            if (c == '<')
            {
                // Tag text goes into the TMP string only, with no DialogueChar. Next reads
                // line[i+1] before i moves onto it: for "<b>x", 'b' is appended, reading '>' ends
                // the loop with i on '>', and that '>' is appended.
                textWithControl.Append(c);
                char tagChar;
                while ((tagChar = Next(line, i++)) != '>' && tagChar != cnull)
                {
                    textWithControl.Append(line[i]);
                }
                if (tagChar != cnull)
                    textWithControl.Append(line[i]);
                continue;
            }

            if (c == '|')
            {
                // ParseMarker leaves i on the closing '|'.
                var color = ParseMarker(line, ref i);
                // A marker at the end of the line has nothing after it and is dropped.
                if (Next(line, i) == cnull)
                    continue;

                // A letter or digit right after a marker gets a space before it, typed at normal
                // speed: "a|0.5|b" shows as "a b".
                if (char.IsLetterOrDigit(Next(line, i)))
                {
                    charList.Add(new DialogueChar() { typeTime = normalChar });
                    visibleText.Append(' ');
                    textWithControl.Append(' ');
                }
                // The character after the marker takes the marker's value as its delay in place of
                // normalChar, so with 0.5 it appears half a second after the one before.
                i++;
                charList.Add(new DialogueChar()
                {
                    typeTime = color.value,
                });
                visibleText.Append(line[i]);
                textWithControl.Append(line[i]);
                continue;
            }

            var charTime = normalChar;

            // Whitespace that follows punctuation other than an apostrophe gets _punctuationPause
            // added, so "Hi, there" pauses on the space after the comma.
            if (char.IsWhiteSpace(c) && Prev(line, i) != '\'' && char.IsPunctuation(Prev(line, i)))
                charTime += _punctuationPause;

            charList.Add(new DialogueChar() { typeTime = charTime });
            visibleText.Append(c);
            textWithControl.Append(c);
        }

        for (int i = 0; i < charList.Length; i++)
        {
            totalTime += charList[i].typeTime;
        }
        // The total covers typing plus the hold after the line.
        totalTime += info.timeAdd;

        // Example: delays adding up to 3 s plus a timeAdd of 2.5 give 5.5; a timeLimit of 4.4
        // gives k = 0.8, and the delays and timeAdd all shrink by 20%. If the line already fits, k
        // is 1 and nothing changes.
        if (info.timeLimit > 0)
        {
            var k = Mathf.Min(1, info.timeLimit / totalTime);
            info.timeAdd = info.timeAdd * k;
            if (k < 1)
            {
                for (int i = 0; i < charList.Length; i++)
                {
                    charList[i].typeTime *= k;
                }
            }
        }

        // The label gets the tagged text and shows zero characters until LateUpdate raises the
        // count.
        charIndex = 0;
        _text.SetText(textWithControl);
        _text.maxVisibleCharacters = 0;
    }

    /// <summary>
    /// Looks the name up in _macros; an unknown name falls back to _defaultPause.
    /// </summary>
    float FindMacro(System.ReadOnlySpan<char> macroName)
    {
        for (int i = 0; i < _macros.Length; i++)
        {
            if (macroName.Equals(_macros[i].macro, System.StringComparison.OrdinalIgnoreCase))
                return _macros[i].value;
        }
        return _defaultPause;
    }

    float ParseOrDefault(System.ReadOnlySpan<char> chars, float @default)
    {
        if (chars.IsEmpty || chars.IsWhiteSpace())
            return @default;

        //try to parse as a number with both , and . as separators
        if (chars.IndexOf(comma.AsSpan(), System.StringComparison.Ordinal) is int n && n >= 0)
        {
            // Copied into a writable buffer because the input span is read-only.
            System.Span<char> periodNumber = stackalloc char[chars.Length];
            chars.CopyTo(periodNumber);
            periodNumber[n] = '.';
            if (float.TryParse(periodNumber, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f))
            {
                return f;
            }
        }
        else if (float.TryParse(chars, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f))
        {
            return f;
        }

        return FindMacro(chars);
    }

    /// <summary>
    /// Character after index, or cnull when index is the last position or beyond.
    /// </summary>
    char Next(string str, int index)
    {
        if (index + 1 >= str.Length)
        {
            return cnull;
        }
        return str[index + 1];
    }

    /// <summary>
    /// Character before index, or cnull at the start.
    /// </summary>
    char Prev(string str, int index)
    {
        if (index - 1 < 0)
        {
            return cnull;
        }
        return str[index - 1];
    }

    /// <summary>
    /// Search pattern that ParseOrDefault uses as a span.
    /// </summary>
    private char[] comma = new[] { ',' };

    /// <summary>
    /// Delay carried by one |...| marker.
    /// </summary>
    struct LineMarker
    {
        public float value;
    }

    /// <summary>
    /// Reads from just after the opening '|' up to the next '|' or the end of the line, and leaves
    /// iChar on that closing '|'. The content is parsed as a number or macro with _defaultPause as
    /// the fallback. Example: in "a|0.5|b" with iChar 1, it reads "0.5" and iChar ends at 5.
    /// </summary>
    LineMarker ParseMarker(string line, ref int iChar)
    {
        var marker = new LineMarker();

        int start = iChar + 1;

        int stop;
        char ch;
        //search for the end of the command |
        do
        {
            ch = Next(line, iChar++);
        } while (ch != cnull && ch != '|');
        // The slice stops before the closing '|'; with no closing '|', iChar ends at line.Length
        // and the slice runs to the end.
        stop = iChar;

        marker.value = ParseOrDefault(line[start..stop], _defaultPause);

        return marker;
    }
}
