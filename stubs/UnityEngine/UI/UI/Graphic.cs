// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic (Unity UI): colour, raycast target and dirty flags; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        internal static readonly List<Graphic> s_ActiveGraphics = new List<Graphic>();

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;
        [SerializeField] private Vector4 m_RaycastPadding;

        [NonSerialized] private CanvasRenderer m_CanvasRenderer;
        [NonSerialized] private UnityAction m_OnDirtyLayoutCallback;
        [NonSerialized] private UnityAction m_OnDirtyVertsCallback;
        [NonSerialized] private UnityAction m_OnDirtyMaterialCallback;

        protected Graphic() { }

        /// <summary>
        /// Null here; Unity returns Canvas.GetDefaultCanvasMaterial().
        /// </summary>
        public static Material defaultGraphicMaterial { get { return null; } }

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color == value)
                    return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public Vector4 raycastPadding
        {
            get { return m_RaycastPadding; }
            set { m_RaycastPadding = value; }
        }

        // Draw order within its canvas (depth-first), or -1 when the graphic is not drawn.
        public int depth
        {
            get
            {
                // The index among the canvas's active child graphics; Unity reads the
                // canvas-computed depth of the CanvasRenderer.
                if (!IsActive())
                    return -1;
                var c = canvas;
                if (c == null)
                    return -1;
                var all = c.GetComponentsInChildren<Graphic>();
                return Array.IndexOf(all, this);
            }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        // The nearest active and enabled Canvas at or above this object.
        public Canvas canvas
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null && c.isActiveAndEnabled)
                        return c;
                }
                return null;
            }
        }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null)
                {
                    m_CanvasRenderer = GetComponent<CanvasRenderer>();
                    if (m_CanvasRenderer == null)
                        m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
                }
                return m_CanvasRenderer;
            }
        }

        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set
            {
                if (m_Material == value)
                    return;
                m_Material = value;
                SetMaterialDirty();
            }
        }

        /// <summary>
        /// Null here; Unity's Graphic returns a white texture.
        /// </summary>
        public virtual Texture mainTexture { get { return null; } }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        /// <summary>
        /// Only the callback runs, and nothing in this stub sets one; Unity also queues the graphic
        /// for layout or graphic rebuild.
        /// </summary>
        public virtual void SetLayoutDirty()
        {
            m_OnDirtyLayoutCallback?.Invoke();
        }

        public virtual void SetVerticesDirty()
        {
            m_OnDirtyVertsCallback?.Invoke();
        }

        public virtual void SetMaterialDirty()
        {
            m_OnDirtyMaterialCallback?.Invoke();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_ActiveGraphics.Contains(this))
                s_ActiveGraphics.Add(this);
            SetAllDirty();
        }

        protected override void OnDisable()
        {
            s_ActiveGraphics.Remove(this);
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            SetVerticesDirty();
        }

        // Blocked by a CanvasGroup with blocksRaycasts off (up to one that ignores its parents).
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            // Unity also asks each ICanvasRaycastFilter above, like masks or Image alpha hit
            // testing, and stops at a sorting-override Canvas.
            if (!isActiveAndEnabled)
                return false;
            foreach (var g in CanvasGroup.GroupsAbove(transform, true))
                if (!g.blocksRaycasts)
                    return false;
            return true;
        }

        // Cross-fades finish at once: the target colour or alpha is set on the CanvasRenderer.
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (!useRGB && !useAlpha)
                return;
            Color current = canvasRenderer.GetColor();
            if (!useRGB)
                targetColor = new Color(current.r, current.g, current.b, targetColor.a);
            else if (!useAlpha)
                targetColor = new Color(targetColor.r, targetColor.g, targetColor.b, current.a);
            canvasRenderer.SetColor(targetColor);
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            canvasRenderer.SetAlpha(alpha);
        }
    }

    /// <summary>
    /// Empty here; Unity's MaskableGraphic carries masking, clipping and cull state.
    /// </summary>
    public abstract class MaskableGraphic : Graphic
    {
    }
}
