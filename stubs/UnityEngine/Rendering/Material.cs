// Stand-in for UnityEngine.Material and MaterialPropertyBlock (Unity engine): stored properties and keywords, no drawing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private static readonly int s_Color = Shader.PropertyToID("_Color");
        private static readonly int s_MainTex = Shader.PropertyToID("_MainTex");

        // The values are kept in a property block, so both classes share its setters and getters.
        private readonly MaterialPropertyBlock m_Block = new MaterialPropertyBlock();
        private readonly HashSet<string> m_Keywords = new HashSet<string>();
        private Shader m_Shader;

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
            }
        }

        public Shader shader
        {
            get => m_Shader;
            set => m_Shader = value;
        }

        public Color color
        {
            get => m_Block.props.GetColor(s_Color, Color.white);
            set => m_Block.SetColor(s_Color, value);
        }

        public Texture mainTexture
        {
            get => m_Block.props.GetTexture(s_MainTex);
            set => m_Block.SetTexture(s_MainTex, value);
        }

        /// <summary>
        /// Set values are only recorded for the getters to read back; Unity also passes them to the
        /// shader when it draws with this material.
        /// </summary>
        public void SetFloat(string name, float value) => m_Block.SetFloat(name, value);
        public void SetFloat(int nameID, float value) => m_Block.SetFloat(nameID, value);
        public void SetInt(string name, int value) => m_Block.SetInt(name, value);
        public void SetInt(int nameID, int value) => m_Block.SetInt(nameID, value);
        public void SetInteger(string name, int value) => m_Block.SetInteger(name, value);
        public void SetInteger(int nameID, int value) => m_Block.SetInteger(nameID, value);
        public void SetColor(string name, Color value) => m_Block.SetColor(name, value);
        public void SetColor(int nameID, Color value) => m_Block.SetColor(nameID, value);
        public void SetTexture(string name, Texture value) => m_Block.SetTexture(name, value);
        public void SetTexture(int nameID, Texture value) => m_Block.SetTexture(nameID, value);

        public float GetFloat(string name) => m_Block.GetFloat(name);
        public float GetFloat(int nameID) => m_Block.GetFloat(nameID);
        public int GetInt(string name) => m_Block.GetInt(name);
        public int GetInt(int nameID) => m_Block.GetInt(nameID);
        public int GetInteger(string name) => m_Block.GetInt(name);
        public int GetInteger(int nameID) => m_Block.GetInt(nameID);
        public Color GetColor(string name) => m_Block.GetColor(name);
        public Color GetColor(int nameID) => m_Block.GetColor(nameID);

        /// <summary>
        /// Keywords are only recorded here, while in Unity enabling or disabling one changes which
        /// shader variant draws with this material.
        /// </summary>
        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);

        /// <summary>The stand-in shaders have no named passes, so every lookup answers -1 (not found).</summary>
        public int FindPass(string passName) => -1;

        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null)
            {
                return;
            }
            m_Block.props.CopyFrom(mat.m_Block.props);
            m_Keywords.Clear();
            foreach (string k in mat.m_Keywords)
            {
                m_Keywords.Add(k);
            }
        }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderPropertyStore props = new ShaderPropertyStore();

        public void Clear() => props.Clear();

        public void SetFloat(string name, float value) => props.floats[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => props.floats[nameID] = value;
        public void SetInt(string name, int value) => props.ints[Shader.PropertyToID(name)] = value;
        public void SetInt(int nameID, int value) => props.ints[nameID] = value;
        public void SetInteger(string name, int value) => props.ints[Shader.PropertyToID(name)] = value;
        public void SetInteger(int nameID, int value) => props.ints[nameID] = value;
        public void SetColor(string name, Color value) => props.colors[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => props.colors[nameID] = value;
        public void SetTexture(string name, Texture value) => props.textures[Shader.PropertyToID(name)] = value;
        public void SetTexture(int nameID, Texture value) => props.textures[nameID] = value;

        public float GetFloat(string name) => props.GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => props.GetFloat(nameID);
        public int GetInt(string name) => props.GetInt(Shader.PropertyToID(name));
        public int GetInt(int nameID) => props.GetInt(nameID);
        public Color GetColor(string name) => props.GetColor(Shader.PropertyToID(name), default);
        public Color GetColor(int nameID) => props.GetColor(nameID, default);
    }
}
