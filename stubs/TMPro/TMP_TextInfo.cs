// Stand-in for TMPro.TMP_TextInfo and TMP_CharacterInfo (TextMesh Pro): the characters of a text after its rich-text tags are parsed out.
using System;
using UnityEngine;

namespace TMPro
{
    /// <summary>
    /// TMP's character info also carries vertex, position and line data; only these five fields
    /// exist here.
    /// </summary>
    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public Color32 color;
        public FontStyles style;
        public bool isVisible;
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[8];

        public TMP_TextInfo() { }

        public TMP_TextInfo(TMP_Text textComponent)
        {
            this.textComponent = textComponent;
        }

        public void Clear()
        {
            characterCount = 0;
        }

        internal void AddCharacter(TMP_CharacterInfo info)
        {
            if (characterCount == characterInfo.Length)
                Array.Resize(ref characterInfo, characterInfo.Length * 2);
            characterInfo[characterCount++] = info;
        }
    }
}
