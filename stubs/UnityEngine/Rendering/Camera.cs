// Stand-in for UnityEngine.Camera (Unity engine): stored settings plus real projection math from the field of view and the transform; nothing renders.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private readonly Dictionary<CameraEvent, List<CommandBuffer>> m_CommandBuffers = new Dictionary<CameraEvent, List<CommandBuffer>>();
        private float m_Aspect = -1f;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public bool useOcclusionCulling { get; set; } = true;
        public bool allowDynamicResolution { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }
        public int targetDisplay { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public int pixelWidth => targetTexture != null ? targetTexture.width : Math.Max(1, (int)(Screen.width * rect.width));
        public int pixelHeight => targetTexture != null ? targetTexture.height : Math.Max(1, (int)(Screen.height * rect.height));
        public Rect pixelRect => new Rect(0f, 0f, pixelWidth, pixelHeight);

        public float aspect
        {
            get => m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight;
            set => m_Aspect = value;
        }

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
                    // Falling back to an untagged camera differs from Unity, whose Camera.main
                    // gives null when no enabled camera carries the MainCamera tag.
                    first ??= c;
                }
                return first;
            }
        }

        public static Camera current { get; internal set; }

        public static float VerticalToHorizontalFieldOfView(float verticalFieldOfView, float aspectRatio)
        {
            double half = verticalFieldOfView * Math.PI / 360.0;
            return (float)(2.0 * Math.Atan(Math.Tan(half) * aspectRatio) * 180.0 / Math.PI);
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

        /// <summary>
        /// Render does nothing here; Unity's Camera.Render draws the camera's view into its target
        /// immediately.
        /// </summary>
        public void Render() { }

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
            depth = other.depth;
            targetTexture = other.targetTexture;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            useOcclusionCulling = other.useOcclusionCulling;
            depthTextureMode = other.depthTextureMode;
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
            // Buffers are only stored and never run, unlike Unity, which executes them at the
            // chosen camera event.
            list.Add(buffer);
        }

        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (m_CommandBuffers.TryGetValue(evt, out var list))
            {
                list.Remove(buffer);
            }
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2
    }

    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        MotionVectors = 4
    }
}
