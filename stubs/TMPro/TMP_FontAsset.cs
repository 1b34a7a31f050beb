// Stand-in for TMPro.TMP_Asset and TMP_FontAsset (TextMesh Pro): a plain font asset that has every character unless characterSet lists them.
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Asset : ScriptableObject
    {
        public int instanceID { get { return GetInstanceID(); } }
        public Material material;
    }

    public class TMP_FontAsset : TMP_Asset
    {
        public List<TMP_FontAsset> fallbackFontAssetTable = new List<TMP_FontAsset>();

        // Stand-in only: when set, the characters this font has; empty means every character.
        public string characterSet;

        public bool HasCharacter(char character)
        {
            return string.IsNullOrEmpty(characterSet) || char.IsControl(character) || characterSet.IndexOf(character) >= 0;
        }

        public bool HasCharacter(int character)
        {
            return HasCharacter((char)character);
        }

        /// <summary>
        /// Here tryAddCharacter is ignored and fallbacks are searched one level deep, whereas TMP
        /// can add a missing glyph to a dynamic font and also searches nested and global fallback
        /// fonts.
        /// </summary>
        public bool HasCharacter(char character, bool searchFallbacks, bool tryAddCharacter = false)
        {
            if (HasCharacter(character))
                return true;
            if (searchFallbacks && fallbackFontAssetTable != null)
                foreach (var f in fallbackFontAssetTable)
                    if (f != null && f.HasCharacter(character))
                        return true;
            return false;
        }

        public bool HasCharacters(string text)
        {
            return HasCharacters(text, out List<char> _);
        }

        public bool HasCharacters(string text, out List<char> missingCharacters)
        {
            missingCharacters = new List<char>();
            if (text == null)
                return true;
            foreach (char c in text)
                if (!HasCharacter(c) && !missingCharacters.Contains(c))
                    missingCharacters.Add(c);
            return missingCharacters.Count == 0;
        }

        public bool HasCharacters(string text, out uint[] missingCharacters, bool searchFallbacks = false, bool tryAddCharacter = false)
        {
            var missing = new List<uint>();
            if (text != null)
                foreach (char c in text)
                    if (!HasCharacter(c, searchFallbacks, tryAddCharacter) && !missing.Contains(c))
                        missing.Add(c);
            missingCharacters = missing.ToArray();
            return missing.Count == 0;
        }
    }
}
