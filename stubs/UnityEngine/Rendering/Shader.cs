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

        public int maximumLOD = -1;
        public static int globalMaximumLOD = int.MaxValue;
        public static string globalRenderPipeline = "";

        public bool isSupported => true;
        public int renderQueue { get; set; } = 2000;
        public int passCount => 1;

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

        internal static string IDToName(int id) => id > 0 && id <= s_Names.Count ? s_Names[id - 1] : null;

        public static void SetGlobalFloat(string name, float value) => s_Globals.floats[PropertyToID(name)] = value;
        public static void SetGlobalFloat(int nameID, float value) => s_Globals.floats[nameID] = value;
        public static void SetGlobalInt(string name, int value) => s_Globals.ints[PropertyToID(name)] = value;
        public static void SetGlobalInt(int nameID, int value) => s_Globals.ints[nameID] = value;
        public static void SetGlobalInteger(string name, int value) => s_Globals.ints[PropertyToID(name)] = value;
        public static void SetGlobalInteger(int nameID, int value) => s_Globals.ints[nameID] = value;
        public static void SetGlobalVector(string name, Vector4 value) => s_Globals.vectors[PropertyToID(name)] = value;
        public static void SetGlobalVector(int nameID, Vector4 value) => s_Globals.vectors[nameID] = value;
        public static void SetGlobalColor(string name, Color value) => s_Globals.colors[PropertyToID(name)] = value;
        public static void SetGlobalColor(int nameID, Color value) => s_Globals.colors[nameID] = value;
        public static void SetGlobalMatrix(string name, Matrix4x4 value) => s_Globals.matrices[PropertyToID(name)] = value;
        public static void SetGlobalMatrix(int nameID, Matrix4x4 value) => s_Globals.matrices[nameID] = value;
        public static void SetGlobalTexture(string name, Texture value) => s_Globals.textures[PropertyToID(name)] = value;
        public static void SetGlobalTexture(int nameID, Texture value) => s_Globals.textures[nameID] = value;
        public static void SetGlobalFloatArray(string name, float[] values) => s_Globals.floatArrays[PropertyToID(name)] = values;
        public static void SetGlobalFloatArray(int nameID, float[] values) => s_Globals.floatArrays[nameID] = values;
        public static void SetGlobalVectorArray(string name, Vector4[] values) => s_Globals.vectorArrays[PropertyToID(name)] = values;
        public static void SetGlobalVectorArray(int nameID, Vector4[] values) => s_Globals.vectorArrays[nameID] = values;

        public static float GetGlobalFloat(string name) => s_Globals.GetFloat(PropertyToID(name));
        public static float GetGlobalFloat(int nameID) => s_Globals.GetFloat(nameID);
        public static int GetGlobalInt(string name) => s_Globals.GetInt(PropertyToID(name));
        public static int GetGlobalInt(int nameID) => s_Globals.GetInt(nameID);
        public static Vector4 GetGlobalVector(string name) => s_Globals.GetVector(PropertyToID(name));
        public static Vector4 GetGlobalVector(int nameID) => s_Globals.GetVector(nameID);
        public static Color GetGlobalColor(string name) => s_Globals.GetColor(PropertyToID(name), default);
        public static Color GetGlobalColor(int nameID) => s_Globals.GetColor(nameID, default);
        public static Matrix4x4 GetGlobalMatrix(string name) => s_Globals.GetMatrix(PropertyToID(name));
        public static Matrix4x4 GetGlobalMatrix(int nameID) => s_Globals.GetMatrix(nameID);
        public static Texture GetGlobalTexture(string name) => s_Globals.GetTexture(PropertyToID(name));
        public static Texture GetGlobalTexture(int nameID) => s_Globals.GetTexture(nameID);

        public static void EnableKeyword(string keyword) => s_GlobalKeywords.Add(keyword);
        public static void DisableKeyword(string keyword) => s_GlobalKeywords.Remove(keyword);
        public static bool IsKeywordEnabled(string keyword) => s_GlobalKeywords.Contains(keyword);
        public static void EnableKeyword(in GlobalKeyword keyword) => s_GlobalKeywords.Add(keyword.name);
        public static void DisableKeyword(in GlobalKeyword keyword) => s_GlobalKeywords.Remove(keyword.name);
        public static bool IsKeywordEnabled(in GlobalKeyword keyword) => s_GlobalKeywords.Contains(keyword.name);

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

        public static void WarmupAllShaders()
        {
        }

        public int FindPropertyIndex(string propertyName) => -1;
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
