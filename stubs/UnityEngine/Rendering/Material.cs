// Stand-in for UnityEngine.Material and MaterialPropertyBlock (Unity engine): stored properties and keywords, no drawing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private static readonly int s_Color = Shader.PropertyToID("_Color");
        private static readonly int s_MainTex = Shader.PropertyToID("_MainTex");

        internal readonly ShaderPropertyStore props = new ShaderPropertyStore();
        private readonly HashSet<string> m_Keywords = new HashSet<string>();
        private readonly Dictionary<string, string> m_Tags = new Dictionary<string, string>();
        private Shader m_Shader;
        private int m_RenderQueue = -1;

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            if (source != null)
            {
                m_Shader = source.m_Shader;
                name = source.name;
                CopyPropertiesFromMaterial(source);
                m_RenderQueue = source.m_RenderQueue;
                globalIlluminationFlags = source.globalIlluminationFlags;
                enableInstancing = source.enableInstancing;
            }
        }

        public Shader shader
        {
            get => m_Shader;
            set => m_Shader = value;
        }

        public Color color
        {
            get => props.GetColor(s_Color, Color.white);
            set => props.colors[s_Color] = value;
        }

        public Texture mainTexture
        {
            get => props.GetTexture(s_MainTex);
            set => props.textures[s_MainTex] = value;
        }

        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = new Vector2(1f, 1f);

        public int renderQueue
        {
            get => m_RenderQueue >= 0 ? m_RenderQueue : (m_Shader != null ? m_Shader.renderQueue : 2000);
            set => m_RenderQueue = value;
        }

        public int passCount => 1;
        public bool enableInstancing { get; set; }
        public bool doubleSidedGI { get; set; }
        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; } = MaterialGlobalIlluminationFlags.EmissiveIsBlack;

        public string[] shaderKeywords
        {
            get => new List<string>(m_Keywords).ToArray();
            set
            {
                m_Keywords.Clear();
                if (value != null)
                {
                    foreach (string k in value)
                    {
                        m_Keywords.Add(k);
                    }
                }
            }
        }

        public bool HasProperty(string name) => props.Has(Shader.PropertyToID(name));
        public bool HasProperty(int nameID) => props.Has(nameID);
        public bool HasFloat(string name) => props.floats.ContainsKey(Shader.PropertyToID(name));
        public bool HasColor(string name) => props.colors.ContainsKey(Shader.PropertyToID(name));
        public bool HasTexture(string name) => props.textures.ContainsKey(Shader.PropertyToID(name));

        public void SetFloat(string name, float value) => props.floats[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => props.floats[nameID] = value;
        public void SetInt(string name, int value) => props.ints[Shader.PropertyToID(name)] = value;
        public void SetInt(int nameID, int value) => props.ints[nameID] = value;
        public void SetInteger(string name, int value) => props.ints[Shader.PropertyToID(name)] = value;
        public void SetInteger(int nameID, int value) => props.ints[nameID] = value;
        public void SetColor(string name, Color value) => props.colors[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => props.colors[nameID] = value;
        public void SetVector(string name, Vector4 value) => props.vectors[Shader.PropertyToID(name)] = value;
        public void SetVector(int nameID, Vector4 value) => props.vectors[nameID] = value;
        public void SetMatrix(string name, Matrix4x4 value) => props.matrices[Shader.PropertyToID(name)] = value;
        public void SetMatrix(int nameID, Matrix4x4 value) => props.matrices[nameID] = value;
        public void SetTexture(string name, Texture value) => props.textures[Shader.PropertyToID(name)] = value;
        public void SetTexture(int nameID, Texture value) => props.textures[nameID] = value;
        public void SetFloatArray(string name, float[] values) => props.floatArrays[Shader.PropertyToID(name)] = values;
        public void SetFloatArray(int nameID, float[] values) => props.floatArrays[nameID] = values;
        public void SetVectorArray(string name, Vector4[] values) => props.vectorArrays[Shader.PropertyToID(name)] = values;
        public void SetVectorArray(int nameID, Vector4[] values) => props.vectorArrays[nameID] = values;
        public void SetTextureOffset(string name, Vector2 value) { }
        public void SetTextureScale(string name, Vector2 value) { }

        public float GetFloat(string name) => props.GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => props.GetFloat(nameID);
        public int GetInt(string name) => props.GetInt(Shader.PropertyToID(name));
        public int GetInt(int nameID) => props.GetInt(nameID);
        public int GetInteger(string name) => props.GetInt(Shader.PropertyToID(name));
        public int GetInteger(int nameID) => props.GetInt(nameID);
        public Color GetColor(string name) => props.GetColor(Shader.PropertyToID(name), default);
        public Color GetColor(int nameID) => props.GetColor(nameID, default);
        public Vector4 GetVector(string name) => props.GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => props.GetVector(nameID);
        public Matrix4x4 GetMatrix(string name) => props.GetMatrix(Shader.PropertyToID(name));
        public Matrix4x4 GetMatrix(int nameID) => props.GetMatrix(nameID);
        public Texture GetTexture(string name) => props.GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => props.GetTexture(nameID);

        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);

        /// <summary>The stand-in shaders have no named passes, so every lookup answers -1 (not found).</summary>
        public int FindPass(string passName) => -1;
        public string GetPassName(int pass) => "";
        public bool SetPass(int pass) => true;
        public void SetShaderPassEnabled(string passName, bool enabled) { }
        public bool GetShaderPassEnabled(string passName) => true;

        public void SetOverrideTag(string tag, string val) => m_Tags[tag] = val;
        public string GetTag(string tag, bool searchFallbacks) => GetTag(tag, searchFallbacks, "");
        public string GetTag(string tag, bool searchFallbacks, string defaultValue) => m_Tags.TryGetValue(tag, out string v) ? v : defaultValue;

        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null)
            {
                return;
            }
            props.CopyFrom(mat.props);
            m_Keywords.Clear();
            foreach (string k in mat.m_Keywords)
            {
                m_Keywords.Add(k);
            }
        }
    }

    [System.Flags]
    public enum MaterialGlobalIlluminationFlags
    {
        None = 0,
        RealtimeEmissive = 1,
        BakedEmissive = 2,
        EmissiveIsBlack = 4,
        AnyEmissive = 3
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderPropertyStore props = new ShaderPropertyStore();

        public bool isEmpty => props.IsEmpty;

        public void Clear() => props.Clear();

        public void SetFloat(string name, float value) => props.floats[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => props.floats[nameID] = value;
        public void SetInt(string name, int value) => props.ints[Shader.PropertyToID(name)] = value;
        public void SetInt(int nameID, int value) => props.ints[nameID] = value;
        public void SetInteger(string name, int value) => props.ints[Shader.PropertyToID(name)] = value;
        public void SetInteger(int nameID, int value) => props.ints[nameID] = value;
        public void SetColor(string name, Color value) => props.colors[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => props.colors[nameID] = value;
        public void SetVector(string name, Vector4 value) => props.vectors[Shader.PropertyToID(name)] = value;
        public void SetVector(int nameID, Vector4 value) => props.vectors[nameID] = value;
        public void SetMatrix(string name, Matrix4x4 value) => props.matrices[Shader.PropertyToID(name)] = value;
        public void SetMatrix(int nameID, Matrix4x4 value) => props.matrices[nameID] = value;
        public void SetTexture(string name, Texture value) => props.textures[Shader.PropertyToID(name)] = value;
        public void SetTexture(int nameID, Texture value) => props.textures[nameID] = value;
        public void SetFloatArray(string name, float[] values) => props.floatArrays[Shader.PropertyToID(name)] = values;
        public void SetFloatArray(int nameID, float[] values) => props.floatArrays[nameID] = values;
        public void SetVectorArray(string name, Vector4[] values) => props.vectorArrays[Shader.PropertyToID(name)] = values;
        public void SetVectorArray(int nameID, Vector4[] values) => props.vectorArrays[nameID] = values;

        public bool HasProperty(string name) => props.Has(Shader.PropertyToID(name));
        public bool HasProperty(int nameID) => props.Has(nameID);

        public float GetFloat(string name) => props.GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => props.GetFloat(nameID);
        public int GetInt(string name) => props.GetInt(Shader.PropertyToID(name));
        public int GetInt(int nameID) => props.GetInt(nameID);
        public Color GetColor(string name) => props.GetColor(Shader.PropertyToID(name), default);
        public Color GetColor(int nameID) => props.GetColor(nameID, default);
        public Vector4 GetVector(string name) => props.GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => props.GetVector(nameID);
        public Matrix4x4 GetMatrix(string name) => props.GetMatrix(Shader.PropertyToID(name));
        public Matrix4x4 GetMatrix(int nameID) => props.GetMatrix(nameID);
        public Texture GetTexture(string name) => props.GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => props.GetTexture(nameID);
    }
}
