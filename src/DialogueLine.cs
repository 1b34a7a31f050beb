/*
 * Holds one dialogue line in progress: speaker, text, per-character timing, limits and source row.
 */
using System;
using STR;

public struct DialogueLineInfo
{
    public string character;
    public System.Text.StringBuilder text;
    public ManagedUnsafeList<DialogueChar> chars; // Storing individual char data for possible fone change
    public GameCharacterInfo charInfo;

    public float timeLimit;
    public float timeAdd;

    public float charSpeed;

    public ExcelElement element;
    public int rowIndex;

    /// <summary>
    /// Clear resets in place, reusing text and chars, so both must already exist; as a struct, only
    /// the copy it is called on is reset.
    /// </summary>
    public void Clear()
    {
        character = "";

        text.Clear();
        chars.Clear();

        element = null;
        rowIndex = 0;

        timeLimit = 0;
        timeAdd = 0;
        charSpeed = 0;
    }
}

public struct DialogueChar
{
    public float typeTime;

    public override string ToString()
    {
        return "Type time: " + typeTime;
    }
}
