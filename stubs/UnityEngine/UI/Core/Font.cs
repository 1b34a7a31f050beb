// Stand-in for UnityEngine.Font (Unity engine): a plain font asset that has every character.
using System;
using UnityEngine;

namespace UnityEngine
{
    public sealed class Font : Object
    {
        public static event Action<Font> textureRebuilt;

        public Font() { }

        public Font(string name)
        {
            this.name = name;
        }

        public Material material { get; set; }
        public string[] fontNames { get; set; } = new string[0];
        public bool dynamic { get { return true; } }
        public int ascent { get { return fontSize; } }
        public int fontSize { get; set; } = 16;
        public int lineHeight { get { return fontSize; } }

        public bool HasCharacter(char c) { return true; }

        public void RequestCharactersInTexture(string characters) { }
        public void RequestCharactersInTexture(string characters, int size) { }

        public static string[] GetOSInstalledFontNames() { return new string[0]; }
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font(fontname) { fontSize = size }; }
        public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size) { return new Font(fontnames != null && fontnames.Length > 0 ? fontnames[0] : "Font") { fontSize = size }; }
        public static int GetMaxVertsForString(string str) { return str == null ? 0 : str.Length * 4 + 4; }

        internal static void RaiseTextureRebuilt(Font f) { textureRebuilt?.Invoke(f); }
    }
}

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3
    }

    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1
    }

    public enum VerticalWrapMode
    {
        Truncate = 0,
        Overflow = 1
    }
}
