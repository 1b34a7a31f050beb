// Stand-in for UnityEngine.UI.Image (Unity UI): stored sprite and fill settings.
using System;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple = 0,
            Filled = 3
        }

        [SerializeField] private Sprite m_Sprite;
        [NonSerialized] private Sprite m_OverrideSprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private float m_PixelsPerUnitMultiplier = 1f;

        protected Image() { }

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite == value)
                    return;
                m_Sprite = value;
                SetAllDirty();
            }
        }

        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; }
            set
            {
                m_OverrideSprite = value;
                SetAllDirty();
            }
        }

        public Type type { get { return m_Type; } set { m_Type = value; SetVerticesDirty(); } }

        // Clamped to 0..1 as in Unity.
        public float fillAmount
        {
            get { return m_FillAmount; }
            set
            {
                m_FillAmount = Mathf.Clamp01(value);
                SetVerticesDirty();
            }
        }

        /// <summary>
        /// Unity divides the sprite's pixelsPerUnit by the canvas's referencePixelsPerUnit; here it
        /// is always 100 times the multiplier.
        /// </summary>
        public float pixelsPerUnit { get { return 100f * m_PixelsPerUnitMultiplier; } }

        public override Texture mainTexture
        {
            get
            {
                var s = overrideSprite;
                return s != null ? s.texture : null;
            }
        }
    }
}
