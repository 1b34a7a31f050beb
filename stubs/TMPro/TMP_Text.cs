// Stand-in for TMPro.TMP_Text, TextMeshProUGUI and TextMeshPro (TextMesh Pro): stored text and style; textInfo counts the characters
// left after rich-text tags (<b>, <color=..>, </..>, ...) are parsed out, recomputed whenever the text changes.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected Color m_fontColor = Color.white;
        [SerializeField] protected Color32 m_outlineColor = new Color32(0, 0, 0, 255);
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected float m_characterSpacing;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected bool m_parseCtrlCharacters = true;
        [SerializeField] protected Vector4 m_margin;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;
        [SerializeField] protected int m_firstVisibleCharacter;

        [NonSerialized] protected bool m_havePropertiesChanged;
        [NonSerialized] private Material m_fontMaterial;
        [NonSerialized] private TMP_TextInfo m_textInfo;
        [NonSerialized] private string m_parsedFor;
        [NonSerialized] private bool m_parsedRich;
        [NonSerialized] private string m_parsedText = string.Empty;

        public virtual string text
        {
            get { return m_text; }
            set
            {
                value = value ?? string.Empty;
                if (m_text == value)
                    return;
                m_text = value;
                m_havePropertiesChanged = true;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public void SetText(string sourceText, bool syncTextInputBox)
        {
            text = sourceText;
        }

        public void SetText(string sourceText, float arg0) { text = Format(sourceText, arg0); }
        public void SetText(string sourceText, float arg0, float arg1) { text = Format(sourceText, arg0, arg1); }
        public void SetText(string sourceText, float arg0, float arg1, float arg2) { text = Format(sourceText, arg0, arg1, arg2); }
        public void SetText(string sourceText, float arg0, float arg1, float arg2, float arg3) { text = Format(sourceText, arg0, arg1, arg2, arg3); }
        public void SetText(StringBuilder sourceText) { text = sourceText != null ? sourceText.ToString() : string.Empty; }
        public void SetText(char[] sourceText) { text = sourceText != null ? new string(sourceText) : string.Empty; }
        public void SetText(char[] sourceText, int start, int length) { text = sourceText != null ? new string(sourceText, start, length) : string.Empty; }

        // TMP's number formatting: {i} or {i:N} (N decimals) or {i:00.0} (integer padding and decimals).
        private static string Format(string format, params float[] args)
        {
            if (format == null)
                return string.Empty;
            var sb = new StringBuilder(format.Length + 16);
            for (int i = 0; i < format.Length; i++)
            {
                char c = format[i];
                int close = c == '{' ? format.IndexOf('}', i + 1) : -1;
                if (close > i + 1)
                {
                    string inner = format.Substring(i + 1, close - i - 1);
                    string spec = null;
                    int colon = inner.IndexOf(':');
                    if (colon >= 0)
                    {
                        spec = inner.Substring(colon + 1);
                        inner = inner.Substring(0, colon);
                    }
                    if (int.TryParse(inner, NumberStyles.Integer, CultureInfo.InvariantCulture, out int index) && index >= 0 && index < args.Length)
                    {
                        sb.Append(FormatNumber(args[index], spec));
                        i = close;
                        continue;
                    }
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        private static string FormatNumber(float value, string spec)
        {
            if (string.IsNullOrEmpty(spec))
                return value.ToString(CultureInfo.InvariantCulture);
            int dot = spec.IndexOf('.');
            if (dot < 0 && int.TryParse(spec, NumberStyles.Integer, CultureInfo.InvariantCulture, out int decimals))
                return value.ToString("F" + decimals, CultureInfo.InvariantCulture);
            int padding = dot < 0 ? spec.Length : dot;
            int precision = dot < 0 ? 0 : spec.Length - dot - 1;
            string pattern = new string('0', Math.Max(1, padding)) + (precision > 0 ? "." + new string('0', precision) : "");
            return value.ToString(pattern, CultureInfo.InvariantCulture);
        }

        public override Color color
        {
            get { return m_fontColor; }
            set
            {
                if (m_fontColor == value)
                    return;
                m_fontColor = value;
                m_havePropertiesChanged = true;
                SetVerticesDirty();
            }
        }

        public float alpha
        {
            get { return m_fontColor.a; }
            set
            {
                var c = m_fontColor;
                c.a = value;
                color = c;
            }
        }

        public Color32 outlineColor { get { return m_outlineColor; } set { m_outlineColor = value; m_havePropertiesChanged = true; } }

        public TMP_FontAsset font
        {
            get { return m_fontAsset; }
            set
            {
                if (m_fontAsset == value)
                    return;
                m_fontAsset = value;
                if (value != null && value.material != null)
                    m_sharedMaterial = value.material;
                m_havePropertiesChanged = true;
                SetAllDirty();
            }
        }

        public virtual Material fontSharedMaterial
        {
            get { return m_sharedMaterial; }
            set
            {
                m_sharedMaterial = value;
                m_havePropertiesChanged = true;
                SetMaterialDirty();
            }
        }

        // An instance of the shared material, made on first use as in TMP.
        public Material fontMaterial
        {
            get
            {
                if (m_fontMaterial == null)
                {
                    m_fontMaterial = m_sharedMaterial != null ? new Material(m_sharedMaterial) : new Material(Shader.Find("TextMeshPro/Distance Field"));
                    m_sharedMaterial = m_fontMaterial;
                }
                return m_fontMaterial;
            }
            set
            {
                m_fontMaterial = value;
                m_sharedMaterial = value;
                m_havePropertiesChanged = true;
            }
        }

        public override Material material
        {
            get { return fontSharedMaterial; }
            set { fontSharedMaterial = value; }
        }

        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; m_havePropertiesChanged = true; SetLayoutDirty(); } }
        public TextAlignmentOptions alignment { get { return m_textAlignment; } set { m_textAlignment = value; m_havePropertiesChanged = true; } }

        public float characterSpacing { get { return m_characterSpacing; } set { m_characterSpacing = value; m_havePropertiesChanged = true; } }

        public Vector4 margin { get { return m_margin; } set { m_margin = value; m_havePropertiesChanged = true; } }
        public int maxVisibleCharacters { get { return m_maxVisibleCharacters; } set { m_maxVisibleCharacters = value; m_havePropertiesChanged = true; } }
        public int firstVisibleCharacter { get { return m_firstVisibleCharacter; } set { m_firstVisibleCharacter = value; m_havePropertiesChanged = true; } }

        /// <summary>
        /// textInfo is parsed on access here, so it follows each text change at once, whereas TMP
        /// fills it when it regenerates the mesh, such as in ForceMeshUpdate.
        /// </summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                EnsureParsed();
                return m_textInfo;
            }
        }

        public int characterCount { get { return textInfo.characterCount; } }

        /// <summary>
        /// The box is centred on the origin and sized by GetPreferredValues, whereas TMP's bounds
        /// enclose the generated mesh, which moves with alignment and pivot.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector2 size = GetPreferredValues();
                return new Bounds(Vector3.zero, new Vector3(size.x, size.y, 0f));
            }
        }

        // A rough estimate: half an em per character of the longest line, 1.2 em per line.
        public Vector2 GetPreferredValues()
        {
            return Measure(GetParsedText());
        }

        /// <summary>
        /// Both overloads that take a width and height ignore them, so no word wrapping is
        /// modelled; TMP lays the text out within the given size.
        /// </summary>
        public Vector2 GetPreferredValues(float width, float height)
        {
            return GetPreferredValues();
        }

        public Vector2 GetPreferredValues(string text)
        {
            return Measure(StripTags(text));
        }

        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            return GetPreferredValues(text);
        }

        /// <summary>
        /// With fontSize 36 and no margins, "Hello\nHi" measures 5 × 36 × 0.5 = 90 wide and 2 × 36
        /// × 1.2 = 86.4 high whatever glyphs the font has, unlike TMP, which sums real glyph
        /// advances and line metrics.
        /// </summary>
        private Vector2 Measure(string s)
        {
            if (string.IsNullOrEmpty(s))
                return Vector2.zero;
            string[] lines = s.Split('\n');
            int longest = 0;
            foreach (var l in lines)
                longest = Math.Max(longest, l.Length);
            return new Vector2(longest * m_fontSize * 0.5f + m_margin.x + m_margin.z, lines.Length * m_fontSize * 1.2f + m_margin.y + m_margin.w);
        }

        // The text without its rich-text tags (what TMP draws, before maxVisibleCharacters).
        public string GetParsedText()
        {
            EnsureParsed();
            return m_parsedText;
        }

        /// <summary>
        /// Only the rich-text parse is redone here and both flags are ignored; TMP rebuilds the
        /// mesh and textInfo, even on an inactive object when ignoreActiveState is set.
        /// </summary>
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            m_parsedFor = null;
            EnsureParsed();
            m_havePropertiesChanged = false;
        }

        public override void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            base.CrossFadeAlpha(alpha, duration, ignoreTimeScale);
        }

        private void EnsureParsed()
        {
            if (m_textInfo == null)
                m_textInfo = new TMP_TextInfo(this);
            // The cache is keyed only on the text reference and the rich-text flag, so after a
            // change of color or font style the characterInfo entries keep their old values until
            // ForceMeshUpdate or a new text string.
            if (ReferenceEquals(m_parsedFor, m_text) && m_parsedRich == m_isRichText)
                return;
            m_parsedFor = m_text;
            m_parsedRich = m_isRichText;
            Parse(m_text, m_textInfo, out m_parsedText);
        }

        private string StripTags(string s)
        {
            var info = new TMP_TextInfo();
            Parse(s, info, out string parsed);
            return parsed;
        }

        private static readonly string[] s_TagNames =
        {
            "a", "align", "alpha", "b", "br", "color", "cspace", "font", "font-weight", "gradient", "i", "indent", "line-height",
            "line-indent", "link", "lowercase", "uppercase", "allcaps", "smallcaps", "margin", "margin-left", "margin-right",
            "mark", "mspace", "nobr", "noparse", "page", "pos", "rotate", "s", "size", "space", "sprite", "strikethrough",
            "style", "sub", "sup", "u", "voffset", "width", "material", "zwsp", "zwj", "div", "class", "action"
        };

        // Whether "<inner>" is a tag TMP understands; name is its lower-case name.
        private static bool IsTag(string inner, out string name, out bool closing)
        {
            name = null;
            closing = false;
            if (inner.Length == 0)
                return false;
            if (inner[0] == '/')
            {
                closing = true;
                inner = inner.Substring(1);
            }
            if (inner.Length > 0 && inner[0] == '#')
            {
                name = "color";
                return !closing && inner.Length >= 4;
            }
            int end = 0;
            while (end < inner.Length && inner[end] != '=' && inner[end] != ' ' && inner[end] != '>')
                end++;
            name = inner.Substring(0, end).ToLowerInvariant();
            if (closing && end != inner.Length)
                return false;
            return Array.IndexOf(s_TagNames, name) >= 0;
        }

        private void Parse(string source, TMP_TextInfo info, out string parsed)
        {
            info.textComponent = this;
            info.Clear();
            var sb = new StringBuilder(source != null ? source.Length : 0);
            if (string.IsNullOrEmpty(source))
            {
                parsed = string.Empty;
                return;
            }
            bool noparse = false;
            int i = 0;
            while (i < source.Length)
            {
                char c = source[i];
                int start = i;
                int length = 1;
                var type = TMP_TextElementType.Character;
                if (m_isRichText && c == '<')
                {
                    int close = source.IndexOf('>', i + 1);
                    if (close > i)
                    {
                        string inner = source.Substring(i + 1, close - i - 1);
                        if (noparse)
                        {
                            if (string.Equals(inner, "/noparse", StringComparison.OrdinalIgnoreCase))
                            {
                                noparse = false;
                                i = close + 1;
                                continue;
                            }
                        }
                        else if (IsTag(inner, out string name, out bool closing))
                        {
                            length = close + 1 - start;
                            if (name == "br" && !closing)
                                c = '\n';
                            else if (name == "sprite" && !closing)
                            {
                                c = '\uE000';
                                type = TMP_TextElementType.Sprite;
                            }
                            else
                            {
                                if (name == "noparse" && !closing)
                                    noparse = true;
                                i += length;
                                continue;
                            }
                        }
                    }
                }
                else if (m_parseCtrlCharacters && c == '\\' && i + 1 < source.Length)
                {
                    char n = source[i + 1];
                    if (n == 'n' || n == 't' || n == 'r')
                    {
                        c = n == 'n' ? '\n' : n == 't' ? '\t' : '\r';
                        length = 2;
                    }
                }
                i += length;
                bool visible = type == TMP_TextElementType.Sprite || !(char.IsWhiteSpace(c) || c == '\u200B' || c == '\u00AD' || char.IsControl(c));
                info.AddCharacter(new TMP_CharacterInfo
                {
                    character = c,
                    index = start,
                    color = m_fontColor,
                    style = m_fontStyle,
                    isVisible = visible
                });
                sb.Append(c);
            }
            parsed = sb.ToString();
        }
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public class TextMeshProUGUI : TMP_Text
    {
        protected TextMeshProUGUI() { }
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text
    {
        protected TextMeshPro() { }

        /// <summary>
        /// These are kept on the component here; TMP's TextMeshPro reads and writes them on its
        /// MeshRenderer.
        /// </summary>
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
    }
}
