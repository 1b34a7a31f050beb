// Stand-in for TMPro.TMP_TextInfo and TMP_CharacterInfo (TextMesh Pro): the characters of a text after its rich-text tags are parsed out.
using System;
using UnityEngine;

namespace TMPro
{
    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public int stringLength;
        public TMP_TextElementType elementType;
        public TMP_FontAsset fontAsset;
        public int materialReferenceIndex;
        public bool isUsingAlternateTypeface;
        public float pointSize;
        public int lineNumber;
        public int pageNumber;
        public int vertexIndex;
        public Color32 color;
        public FontStyles style;
        public bool isVisible;
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public int spriteCount;
        public int spaceCount;
        public int wordCount;
        public int linkCount;
        public int lineCount;
        public int pageCount;
        public int materialCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[8];

        public TMP_TextInfo() { }

        public TMP_TextInfo(TMP_Text textComponent)
        {
            this.textComponent = textComponent;
        }

        public void Clear()
        {
            characterCount = 0;
            spriteCount = 0;
            spaceCount = 0;
            wordCount = 0;
            linkCount = 0;
            lineCount = 0;
            pageCount = 0;
        }

        public void ClearMeshInfo(bool updateMesh) { }
        public void ClearAllMeshInfo() { }
        public void ResetVertexLayout(bool isVolumetric) { }
        public void ClearUnusedVertices(MaterialReference[] materials) { }
        public void ClearLineInfo() { lineCount = 0; }

        internal void AddCharacter(TMP_CharacterInfo info)
        {
            if (characterCount == characterInfo.Length)
                Array.Resize(ref characterInfo, characterInfo.Length * 2);
            characterInfo[characterCount++] = info;
        }
    }

    public struct MaterialReference
    {
        public int index;
        public TMP_FontAsset fontAsset;
        public Material material;
        public int referenceCount;
    }
}
