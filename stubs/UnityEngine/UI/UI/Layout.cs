// Stand-in for the UnityEngine.UI layout components (Unity UI): stored layout settings; no layout is computed.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        protected LayoutGroup() { }

        protected RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>
        /// Empty here; Unity's marks the layout for rebuild, and setters such as spacing call it on
        /// change.
        /// </summary>
        protected void SetDirty() { }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected HorizontalLayoutGroup() { }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected VerticalLayoutGroup() { }
    }

    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public class Mask : UIBehaviour
    {
        [NonSerialized] private Graphic m_Graphic;

        protected Mask() { }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public Graphic graphic
        {
            get
            {
                if (m_Graphic == null)
                    m_Graphic = GetComponent<Graphic>();
                return m_Graphic;
            }
        }
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour
    {
        [SerializeField] private Vector4 m_Padding;

        protected RectMask2D() { }

        public Vector4 padding { get { return m_Padding; } set { m_Padding = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }
}
