// Stand-in for UnityEngine.Canvas and RenderMode (Unity engine): stored canvas settings; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private bool m_OverrideSorting;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private int m_SortingLayerID;
        [SerializeField] private int m_TargetDisplay;
        [SerializeField] private float m_ScaleFactor = 1f;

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

        public Camera worldCamera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
        }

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
            // A non-zero ID comes back as its digits, and the setter stores a string hash as the
            // ID, while Unity looks names and IDs up in the project's sorting layer list.
            get { return m_SortingLayerID == 0 ? "Default" : m_SortingLayerID.ToString(); }
            set { m_SortingLayerID = value == "Default" || string.IsNullOrEmpty(value) ? 0 : value.GetHashCode(); }
        }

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

        // The enabled groups that act on t: those on t and its parents, up to the first object with one that ignores its
        // parents (or, when asked, with a canvas that overrides sorting).
        internal static IEnumerable<CanvasGroup> GroupsAbove(Transform t, bool stopAtOverrideSorting = false)
        {
            for (; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled)
                        continue;
                    yield return g;
                    if (g.ignoreParentGroups)
                        stop = true;
                }
                if (stop || stopAtOverrideSorting && t.GetComponent<Canvas>() is Canvas c && c.overrideSorting)
                    yield break;
            }
        }
    }

    public sealed class CanvasRenderer : Component
    {
        private Color m_Color = Color.white;
        private Texture m_Texture;

        internal CanvasRenderer() { }

        public bool cull { get; set; }

        public void SetColor(Color color) { m_Color = color; }
        public Color GetColor() { return m_Color; }

        public void SetAlpha(float alpha)
        {
            var c = m_Color;
            c.a = alpha;
            m_Color = c;
        }

        public float GetAlpha() { return m_Color.a; }

        public void SetTexture(Texture texture) { m_Texture = texture; }
        /// <summary>
        /// This is empty here, while Unity's Clear removes the renderer's cached vertices.
        /// </summary>
        public void Clear() { }
    }
}
