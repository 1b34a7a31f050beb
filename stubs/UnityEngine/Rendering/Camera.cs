// Stand-in for UnityEngine.Camera (Unity engine): stored settings plus real projection math from the field of view and the transform; nothing renders.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);

        public static CameraCallback onPreCull;
        public static CameraCallback onPreRender;
        public static CameraCallback onPostRender;

        private readonly Dictionary<CameraEvent, List<CommandBuffer>> m_CommandBuffers = new Dictionary<CameraEvent, List<CommandBuffer>>();
        private float m_Aspect = -1f;
        private float[] m_LayerCullDistances = new float[32];

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public bool useOcclusionCulling { get; set; } = true;
        public bool allowHDR { get; set; } = true;
        public bool allowMSAA { get; set; } = true;
        public bool allowDynamicResolution { get; set; }
        public bool forceIntoRenderTexture { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public RenderingPath actualRenderingPath => renderingPath == RenderingPath.UsePlayerSettings ? RenderingPath.DeferredShading : renderingPath;
        public bool layerCullSpherical { get; set; }
        public int targetDisplay { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public bool stereoEnabled => false;
        public float stereoSeparation { get; set; } = 0.022f;
        public float stereoConvergence { get; set; } = 10f;
        public StereoTargetEyeMask stereoTargetEye { get; set; } = StereoTargetEyeMask.Both;
        public bool usePhysicalProperties { get; set; }
        public float focalLength { get; set; } = 50f;
        public Vector2 sensorSize { get; set; } = new Vector2(36f, 24f);
        public Vector2 lensShift { get; set; }

        public float[] layerCullDistances
        {
            get => (float[])m_LayerCullDistances.Clone();
            set => m_LayerCullDistances = value != null && value.Length == 32 ? (float[])value.Clone() : new float[32];
        }

        public int pixelWidth => targetTexture != null ? targetTexture.width : Math.Max(1, (int)(Screen.width * rect.width));
        public int pixelHeight => targetTexture != null ? targetTexture.height : Math.Max(1, (int)(Screen.height * rect.height));
        public int scaledPixelWidth => pixelWidth;
        public int scaledPixelHeight => pixelHeight;
        public Rect pixelRect => new Rect(0f, 0f, pixelWidth, pixelHeight);

        public float aspect
        {
            get => m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight;
            set => m_Aspect = value;
        }

        public void ResetAspect() => m_Aspect = -1f;

        /// <summary>The enabled camera tagged "MainCamera", else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c == null || !c.isActiveAndEnabled)
                    {
                        continue;
                    }
                    if (c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                    first ??= c;
                }
                return first;
            }
        }

        public static Camera current { get; internal set; }

        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c != null && c.isActiveAndEnabled)
                    {
                        list.Add(c);
                    }
                }
                return list.ToArray();
            }
        }

        public static int allCamerasCount => allCameras.Length;

        public static float VerticalToHorizontalFieldOfView(float verticalFieldOfView, float aspectRatio)
        {
            double half = verticalFieldOfView * Math.PI / 360.0;
            return (float)(2.0 * Math.Atan(Math.Tan(half) * aspectRatio) * 180.0 / Math.PI);
        }

        public static float HorizontalToVerticalFieldOfView(float horizontalFieldOfView, float aspectRatio)
        {
            double half = horizontalFieldOfView * Math.PI / 360.0;
            return (float)(2.0 * Math.Atan(Math.Tan(half) / aspectRatio) * 180.0 / Math.PI);
        }

        // Half extents of the view at distance 1 (perspective) or in world units (orthographic).
        private void HalfExtents(out float halfW, out float halfH)
        {
            if (orthographic)
            {
                halfH = orthographicSize;
            }
            else
            {
                halfH = MathF.Tan(fieldOfView * MathF.PI / 360f);
            }
            halfW = halfH * aspect;
        }

        /// <summary>World point to camera-local space (Unity's view looks along +z of the transform).</summary>
        private Vector3 ToLocal(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);

        private Vector3 ToWorld(Vector3 local) => transform.position + transform.rotation * local;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = ToLocal(position);
            HalfExtents(out float hw, out float hh);
            float w = orthographic ? 1f : v.z;
            if (w == 0f)
            {
                w = 1e-6f;
            }
            float ndcX = v.x / (w * hw);
            float ndcY = v.y / (w * hh);
            return new Vector3(ndcX * 0.5f + 0.5f, ndcY * 0.5f + 0.5f, v.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 vp = WorldToViewportPoint(position);
            return new Vector3(vp.x * pixelWidth, vp.y * pixelHeight, vp.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            HalfExtents(out float hw, out float hh);
            float ndcX = position.x * 2f - 1f;
            float ndcY = position.y * 2f - 1f;
            float w = orthographic ? 1f : position.z;
            return ToWorld(new Vector3(ndcX * hw * w, ndcY * hh * w, position.z));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);

        public Vector3 ViewportToScreenPoint(Vector3 position) => new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            if (orthographic)
            {
                return new Ray(origin, transform.forward);
            }
            Vector3 dir = origin - transform.position;
            return new Ray(origin, dir.normalized);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        }

        public Ray ScreenPointToRay(Vector2 position) => ScreenPointToRay(new Vector3(position.x, position.y, 0f));

        /// <summary>Corners of the view rectangle at z, in camera-local space (bottom-left, top-left, top-right, bottom-right).</summary>
        public void CalculateFrustumCorners(Rect viewport, float z, MonoOrStereoscopicEye eye, Vector3[] outCorners)
        {
            HalfExtents(out float hw, out float hh);
            float w = orthographic ? 1f : z;
            float x0 = (viewport.x * 2f - 1f) * hw * w;
            float x1 = ((viewport.x + viewport.width) * 2f - 1f) * hw * w;
            float y0 = (viewport.y * 2f - 1f) * hh * w;
            float y1 = ((viewport.y + viewport.height) * 2f - 1f) * hh * w;
            outCorners[0] = new Vector3(x0, y0, z);
            outCorners[1] = new Vector3(x0, y1, z);
            outCorners[2] = new Vector3(x1, y1, z);
            outCorners[3] = new Vector3(x1, y0, z);
        }

        public void Render() { }
        public void RenderWithShader(Shader shader, string replacementTag) { }
        public void SetReplacementShader(Shader shader, string replacementTag) { }
        public void ResetReplacementShader() { }
        public void ResetProjectionMatrix() { }
        public void ResetWorldToCameraMatrix() { }

        public void CopyFrom(Camera other)
        {
            if (other == null)
            {
                return;
            }
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            cullingMask = other.cullingMask;
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            depth = other.depth;
            targetTexture = other.targetTexture;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            useOcclusionCulling = other.useOcclusionCulling;
            depthTextureMode = other.depthTextureMode;
            renderingPath = other.renderingPath;
            rect = other.rect;
            m_Aspect = other.m_Aspect;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (!m_CommandBuffers.TryGetValue(evt, out var list))
            {
                list = new List<CommandBuffer>();
                m_CommandBuffers[evt] = list;
            }
            list.Add(buffer);
        }

        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (m_CommandBuffers.TryGetValue(evt, out var list))
            {
                list.Remove(buffer);
            }
        }

        public void RemoveCommandBuffers(CameraEvent evt) => m_CommandBuffers.Remove(evt);
        public void RemoveAllCommandBuffers() => m_CommandBuffers.Clear();

        public CommandBuffer[] GetCommandBuffers(CameraEvent evt)
        {
            return m_CommandBuffers.TryGetValue(evt, out var list) ? list.ToArray() : new CommandBuffer[0];
        }

        public int commandBufferCount
        {
            get
            {
                int n = 0;
                foreach (var list in m_CommandBuffers.Values)
                {
                    n += list.Count;
                }
                return n;
            }
        }

        public enum MonoOrStereoscopicEye
        {
            Left,
            Right,
            Mono
        }

        public enum StereoscopicEye
        {
            Left,
            Right
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
        DepthNormals = 2,
        MotionVectors = 4
    }

    public enum RenderingPath
    {
        UsePlayerSettings = -1,
        VertexLit = 0,
        Forward = 1,
        DeferredLighting = 2,
        DeferredShading = 3
    }

    public enum StereoTargetEyeMask
    {
        None = 0,
        Left = 1,
        Right = 2,
        Both = 3
    }
}
