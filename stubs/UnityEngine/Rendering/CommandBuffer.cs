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
        public int sizeInBytes => m_Count * 16;

        public void Clear() => m_Count = 0;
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

        public void SetRenderTarget(RenderTargetIdentifier rt) => Add();
        public void SetRenderTarget(RenderTargetIdentifier color, RenderTargetIdentifier depth) => Add();
        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor) => Add();
        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor, float depth) => Add();

        public void SetGlobalFloat(string name, float value) => Add();
        public void SetGlobalFloat(int nameID, float value) => Add();
        public void SetGlobalInt(string name, int value) => Add();
        public void SetGlobalInt(int nameID, int value) => Add();
        public void SetGlobalVector(string name, Vector4 value) => Add();
        public void SetGlobalVector(int nameID, Vector4 value) => Add();
        public void SetGlobalColor(string name, Color value) => Add();
        public void SetGlobalColor(int nameID, Color value) => Add();
        public void SetGlobalMatrix(string name, Matrix4x4 value) => Add();
        public void SetGlobalMatrix(int nameID, Matrix4x4 value) => Add();
        public void SetGlobalTexture(string name, RenderTargetIdentifier value) => Add();
        public void SetGlobalTexture(int nameID, RenderTargetIdentifier value) => Add();
        public void EnableShaderKeyword(string keyword) => Add();
        public void DisableShaderKeyword(string keyword) => Add();
        public void SetViewProjectionMatrices(Matrix4x4 view, Matrix4x4 proj) => Add();
        public void SetViewport(Rect pixelRect) => Add();

        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material) => Add();
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex) => Add();
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex, int shaderPass) => Add();
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex, int shaderPass, MaterialPropertyBlock properties) => Add();
        public void DrawRenderer(Renderer renderer, Material material) => Add();
        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex) => Add();
        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex, int shaderPass) => Add();
        public void DrawProcedural(Matrix4x4 matrix, Material material, int shaderPass, MeshTopology topology, int vertexCount) => Add();

        public void BeginSample(string name) => Add();
        public void EndSample(string name) => Add();
    }

    /// <summary>Names a render target: a builtin one, a temporary one by property id, or a texture.</summary>
    public struct RenderTargetIdentifier : IEquatable<RenderTargetIdentifier>
    {
        private readonly BuiltinRenderTextureType m_Type;
        private readonly int m_NameID;
        private readonly Texture m_Texture;

        public RenderTargetIdentifier(BuiltinRenderTextureType type)
        {
            m_Type = type;
            m_NameID = -1;
            m_Texture = null;
        }

        public RenderTargetIdentifier(int nameID)
        {
            m_Type = BuiltinRenderTextureType.PropertyName;
            m_NameID = nameID;
            m_Texture = null;
        }

        public RenderTargetIdentifier(string name) : this(Shader.PropertyToID(name))
        {
        }

        public RenderTargetIdentifier(Texture tex)
        {
            m_Type = BuiltinRenderTextureType.None;
            m_NameID = -1;
            m_Texture = tex;
        }

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) => new RenderTargetIdentifier(type);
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
        BufferPtr = -3,
        RenderTexture = -2,
        BindableTexture = -1,
        None = 0,
        CurrentActive = 1,
        CameraTarget = 2,
        Depth = 3,
        DepthNormals = 4,
        ResolvedDepth = 5,
        PrepassNormalsSpec = 7,
        PrepassLight = 8,
        PrepassLightSpec = 9,
        GBuffer0 = 10,
        GBuffer1 = 11,
        GBuffer2 = 12,
        GBuffer3 = 13,
        Reflections = 14,
        MotionVectors = 15
    }

    public enum CameraEvent
    {
        BeforeDepthTexture,
        AfterDepthTexture,
        BeforeDepthNormalsTexture,
        AfterDepthNormalsTexture,
        BeforeGBuffer,
        AfterGBuffer,
        BeforeLighting,
        AfterLighting,
        BeforeFinalPass,
        AfterFinalPass,
        BeforeForwardOpaque,
        AfterForwardOpaque,
        BeforeImageEffectsOpaque,
        AfterImageEffectsOpaque,
        BeforeSkybox,
        AfterSkybox,
        BeforeForwardAlpha,
        AfterForwardAlpha,
        BeforeImageEffects,
        AfterImageEffects,
        AfterEverything,
        BeforeReflections,
        AfterReflections,
        BeforeHaloAndLensFlares,
        AfterHaloAndLensFlares
    }

    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }

    public enum LightShadowResolution
    {
        FromQualitySettings = -1,
        Low = 0,
        Medium = 1,
        High = 2,
        VeryHigh = 3
    }

    public enum ReflectionProbeUsage
    {
        Off,
        BlendProbes,
        BlendProbesAndSkybox,
        Simple
    }

    public enum GraphicsDeviceType
    {
        Direct3D11 = 2,
        Null = 4,
        OpenGLES3 = 11,
        Metal = 16,
        OpenGLCore = 17,
        Direct3D12 = 18,
        Vulkan = 21
    }
}

namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2,
        Lines = 3,
        LineStrip = 4,
        Points = 5
    }
}
