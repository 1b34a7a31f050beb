// Stand-in for UnityEngine.Font (Unity engine): a plain font asset that has every character.
using System;
using UnityEngine;

namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font() { }

        public Font(string name)
        {
            this.name = name;
        }

        public Material material { get; set; }
        public bool dynamic { get { return true; } }
        public int fontSize { get; set; } = 16;

        public bool HasCharacter(char c) { return true; }
    }
}

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0
    }
}
