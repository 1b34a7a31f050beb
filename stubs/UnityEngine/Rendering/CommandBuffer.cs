// Stand-in for UnityEngine.Rendering.CommandBuffer and RenderTargetIdentifier (Unity engine): commands are counted and dropped, nothing renders.
using System;
using System.Collections.Generic;
using UnityEngine.Experimental.Rendering;

namespace UnityEngine.Rendering
{
    public class CommandBuffer : IDisposable
    {
        private int m_Count;

        public string name { get; set; } = "";

        public void Clear() => m_Count = 0;
        /// <summary>
        /// Release and Dispose only reset the count, so the buffer stays usable; Unity's versions
        /// free the native buffer behind it.
        /// </summary>
        public void Release() => m_Count = 0;
        public void Dispose() => m_Count = 0;

        private void Add() => m_Count++;

        public void Blit(Texture source, RenderTargetIdentifier dest) => Add();
        public void Blit(Texture source, RenderTargetIdentifier dest, Material mat) => Add();
        public void Blit(Texture source, RenderTargetIdentifier dest, Material mat, int pass) => Add();
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) => Add();
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat) => Add();
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat, int pass) => Add();
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Vector2 scale, Vector2 offset) => Add();

        public void GetTemporaryRT(int nameID, RenderTextureDescriptor desc) => Add();
        public void GetTemporaryRT(int nameID, RenderTextureDescriptor desc, FilterMode filter) => Add();
        public void GetTemporaryRT(int nameID, int width, int height) => Add();
        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer) => Add();
        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter) => Add();
        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter, RenderTextureFormat format) => Add();
        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter, GraphicsFormat format) => Add();
        public void ReleaseTemporaryRT(int nameID) => Add();

        public void SetGlobalFloat(string name, float value) => Add();
        public void SetGlobalFloat(int nameID, float value) => Add();
        public void SetGlobalVector(string name, Vector4 value) => Add();
        public void SetGlobalVector(int nameID, Vector4 value) => Add();
        public void SetGlobalTexture(string name, RenderTargetIdentifier value) => Add();
        public void SetGlobalTexture(int nameID, RenderTargetIdentifier value) => Add();

        public void DrawRenderer(Renderer renderer, Material material) => Add();
        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex) => Add();
        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex, int shaderPass) => Add();
    }

    /// <summary>Names a render target: a builtin one, a temporary one by property id, or a texture.</summary>
    public struct RenderTargetIdentifier : IEquatable<RenderTargetIdentifier>
    {
        private readonly BuiltinRenderTextureType m_Type;
        private readonly int m_NameID;
        private readonly Texture m_Texture;

        public RenderTargetIdentifier(int nameID)
        {
            m_Type = BuiltinRenderTextureType.PropertyName;
            m_NameID = nameID;
            m_Texture = null;
        }

        public RenderTargetIdentifier(Texture tex)
        {
            m_Type = BuiltinRenderTextureType.None;
            m_NameID = -1;
            m_Texture = tex;
        }

        public static implicit operator RenderTargetIdentifier(int nameID) => new RenderTargetIdentifier(nameID);
        public static implicit operator RenderTargetIdentifier(Texture tex) => new RenderTargetIdentifier(tex);

        public bool Equals(RenderTargetIdentifier other) => m_Type == other.m_Type && m_NameID == other.m_NameID && ReferenceEquals(m_Texture, other.m_Texture);
        public override bool Equals(object obj) => obj is RenderTargetIdentifier other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(m_Type, m_NameID, m_Texture);
        public static bool operator ==(RenderTargetIdentifier a, RenderTargetIdentifier b) => a.Equals(b);
        public static bool operator !=(RenderTargetIdentifier a, RenderTargetIdentifier b) => !a.Equals(b);
        public override string ToString() => m_Texture != null ? m_Texture.name : (m_NameID >= 0 ? "Name " + m_NameID : m_Type.ToString());
    }

    public enum BuiltinRenderTextureType
    {
        PropertyName = -4,
        RenderTexture = -2,
        None = 0,
        MotionVectors = 15
    }

    public enum CameraEvent
    {
        BeforeDepthTexture,
        AfterDepthTexture,
        BeforeDepthNormalsTexture,
        AfterDepthNormalsTexture,
        BeforeGBuffer,
        AfterGBuffer
    }

    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided
    }

    public enum LightShadowResolution
    {
        FromQualitySettings = -1,
        Low = 0,
        Medium = 1,
        High = 2
    }
}

namespace UnityEngine
{
}
