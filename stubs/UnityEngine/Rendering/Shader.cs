// Stand-in for UnityEngine.Shader (Unity engine): named shaders, stable property ids, stored globals and keywords.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static readonly List<string> s_Names = new List<string>();
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly HashSet<string> s_GlobalKeywords = new HashSet<string>();
        internal static readonly ShaderPropertyStore s_Globals = new ShaderPropertyStore();

        /// <summary>Unity answers null for a shader missing from the build; here every name exists.</summary>
        public static Shader Find(string name)
        {
            name ??= "";
            if (!s_Shaders.TryGetValue(name, out Shader s) || s == null)
            {
                s = new Shader { name = name };
                s_Shaders[name] = s;
            }
            return s;
        }

        /// <summary>
        /// Ids in this stub count up from 1 in the order names are first asked for, so the first
        /// name gives 1 and the second 2. Unity gives other numbers, so a caller should only rely
        /// on an id staying the same for one name.
        /// </summary>
        public static int PropertyToID(string name)
        {
            name ??= "";
            if (!s_Ids.TryGetValue(name, out int id))
            {
                id = s_Names.Count + 1;
                s_Ids[name] = id;
                s_Names.Add(name);
            }
            return id;
        }

        /// <summary>
        /// Global values are only stored in this stub, while Unity makes them visible to every
        /// shader that declares a property by that name.
        /// </summary>
        public static void SetGlobalFloat(string name, float value) => s_Globals.floats[PropertyToID(name)] = value;
        public static void SetGlobalFloat(int nameID, float value) => s_Globals.floats[nameID] = value;
        public static void SetGlobalVector(string name, Vector4 value) => s_Globals.vectors[PropertyToID(name)] = value;
        public static void SetGlobalVector(int nameID, Vector4 value) => s_Globals.vectors[nameID] = value;
        public static void SetGlobalTexture(string name, Texture value) => s_Globals.textures[PropertyToID(name)] = value;
        public static void SetGlobalTexture(int nameID, Texture value) => s_Globals.textures[nameID] = value;

        public static void EnableKeyword(string keyword) => s_GlobalKeywords.Add(keyword);
        public static void DisableKeyword(string keyword) => s_GlobalKeywords.Remove(keyword);
        public static void EnableKeyword(in GlobalKeyword keyword) => s_GlobalKeywords.Add(keyword.name);
        public static void DisableKeyword(in GlobalKeyword keyword) => s_GlobalKeywords.Remove(keyword.name);

        public static void SetKeyword(in GlobalKeyword keyword, bool value)
        {
            if (value)
            {
                s_GlobalKeywords.Add(keyword.name);
            }
            else
            {
                s_GlobalKeywords.Remove(keyword.name);
            }
        }
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>A global shader keyword: only its name.</summary>
    public readonly struct GlobalKeyword
    {
        public readonly string name;

        public GlobalKeyword(string name)
        {
            this.name = name;
        }

        public static GlobalKeyword Create(string name) => new GlobalKeyword(name);

        public override string ToString() => name;
    }
}
