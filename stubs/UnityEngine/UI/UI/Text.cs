// Stand-in for UnityEngine.UI.Text (Unity UI, legacy text): stored text and font settings.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] protected string m_Text = string.Empty;

        protected Text() { }

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (m_Text == value)
                    return;
                m_Text = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public Font font { get { return m_Font; } set { m_Font = value; SetAllDirty(); } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; SetAllDirty(); } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; SetVerticesDirty(); } }
        /// <summary>
        /// Always 1 in this stub; Unity's Text derives it from the canvas scale factor and, for
        /// non-dynamic fonts, from the font sizes.
        /// </summary>
        public float pixelsPerUnit { get { return 1f; } }

        public override Texture mainTexture
        {
            get { return m_Font != null && m_Font.material != null ? m_Font.material.mainTexture : null; }
        }
    }
}
