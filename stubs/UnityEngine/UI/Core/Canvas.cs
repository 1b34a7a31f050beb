// Stand-in for UnityEngine.Canvas and RenderMode (Unity engine): stored canvas settings; nothing is drawn.
using System;
using UnityEngine;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [Flags]
    public enum AdditionalCanvasShaderChannels
    {
        None = 0,
        TexCoord1 = 1,
        TexCoord2 = 2,
        TexCoord3 = 4,
        Normal = 8,
        Tangent = 16
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public delegate void WillRenderCanvases();

        public static event WillRenderCanvases willRenderCanvases;
        public static event WillRenderCanvases preWillRenderCanvases;

        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private float m_PlaneDistance = 100f;
        [SerializeField] private bool m_PixelPerfect;
        [SerializeField] private bool m_OverrideSorting;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private int m_SortingLayerID;
        [SerializeField] private int m_TargetDisplay;
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private float m_ReferencePixelsPerUnit = 100f;

        internal Canvas() { }

        public RenderMode renderMode
        {
            get { return isRootCanvas ? m_RenderMode : rootCanvas.renderMode; }
            set { m_RenderMode = value; }
        }

        public bool isRootCanvas
        {
            get
            {
                var p = transform != null ? transform.parent : null;
                return p == null || p.GetComponentInParent<Canvas>(true) == null;
            }
        }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var t = transform != null ? transform.parent : null; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null)
                        root = c;
                }
                return root;
            }
        }

        public Rect pixelRect
        {
            get { return new Rect(0f, 0f, Screen.width, Screen.height); }
        }

        public Vector2 renderingDisplaySize
        {
            get { return new Vector2(Screen.width, Screen.height); }
        }

        public Camera worldCamera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
        }

        public float planeDistance
        {
            get { return m_PlaneDistance; }
            set { m_PlaneDistance = value; }
        }

        public bool pixelPerfect
        {
            get { return m_PixelPerfect; }
            set { m_PixelPerfect = value; }
        }

        public bool overridePixelPerfect { get; set; }

        public bool overrideSorting
        {
            get { return m_OverrideSorting; }
            set { m_OverrideSorting = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public int sortingLayerID
        {
            get { return m_SortingLayerID; }
            set { m_SortingLayerID = value; }
        }

        public string sortingLayerName
        {
            get { return m_SortingLayerID == 0 ? "Default" : m_SortingLayerID.ToString(); }
            set { m_SortingLayerID = value == "Default" || string.IsNullOrEmpty(value) ? 0 : value.GetHashCode(); }
        }

        public int cachedSortingLayerValue { get { return 0; } }

        public int renderOrder { get { return m_SortingOrder; } }

        public int targetDisplay
        {
            get { return m_TargetDisplay; }
            set { m_TargetDisplay = value; }
        }

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set { m_ScaleFactor = value > 0f ? value : 1f; }
        }

        public float referencePixelsPerUnit
        {
            get { return m_ReferencePixelsPerUnit; }
            set { m_ReferencePixelsPerUnit = value; }
        }

        public float normalizedSortingGridSize { get; set; } = 0.1f;

        public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }

        public bool vertexColorAlwaysGammaSpace { get; set; }

        public static void ForceUpdateCanvases()
        {
            preWillRenderCanvases?.Invoke();
            willRenderCanvases?.Invoke();
        }

        public static Material GetDefaultCanvasMaterial() { return null; }
        public static Material GetETC1SupportedCanvasMaterial() { return null; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        internal CanvasGroup() { }

        // Clamped to 0..1 as in Unity.
        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = float.IsNaN(value) ? 0f : Math.Clamp(value, 0f, 1f); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }

        public bool ignoreParentGroups
        {
            get { return m_IgnoreParentGroups; }
            set { m_IgnoreParentGroups = value; }
        }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            return blocksRaycasts;
        }
    }

    public sealed class CanvasRenderer : Component
    {
        private Color m_Color = Color.white;
        private Material[] m_Materials = new Material[1];
        private Texture m_Texture;

        internal CanvasRenderer() { }

        public bool cull { get; set; }
        public bool hasMoved { get { return false; } }
        public bool hasRectClipping { get; private set; }
        public bool hasPopInstruction { get; set; }
        public bool cullTransparentMesh { get; set; }
        public int absoluteDepth { get; internal set; }
        public int relativeDepth { get; internal set; }
        public int popMaterialCount { get; set; }
        public Vector2 clippingSoftness { get; set; }

        public int materialCount
        {
            get { return m_Materials.Length; }
            set { Array.Resize(ref m_Materials, Math.Max(0, value)); }
        }

        public void SetColor(Color color) { m_Color = color; }
        public Color GetColor() { return m_Color; }

        public void SetAlpha(float alpha)
        {
            var c = m_Color;
            c.a = alpha;
            m_Color = c;
        }

        public float GetAlpha() { return m_Color.a; }

        public float GetInheritedAlpha()
        {
            float a = m_Color.a;
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled)
                        continue;
                    a *= g.alpha;
                    if (g.ignoreParentGroups)
                        return a;
                }
            }
            return a;
        }

        public void SetMaterial(Material material, int index)
        {
            if (index >= m_Materials.Length)
                Array.Resize(ref m_Materials, index + 1);
            m_Materials[index] = material;
        }

        public void SetMaterial(Material material, Texture texture)
        {
            SetMaterial(material, 0);
            m_Texture = texture;
        }

        public Material GetMaterial() { return GetMaterial(0); }
        public Material GetMaterial(int index) { return index >= 0 && index < m_Materials.Length ? m_Materials[index] : null; }
        public void SetPopMaterial(Material material, int index) { }
        public Material GetPopMaterial(int index) { return null; }
        public void SetTexture(Texture texture) { m_Texture = texture; }
        public void SetAlphaTexture(Texture texture) { }
        public void SetMesh(Mesh mesh) { }
        public void Clear() { }
        public void EnableRectClipping(Rect rect) { hasRectClipping = true; }
        public void DisableRectClipping() { hasRectClipping = false; }
    }
}
