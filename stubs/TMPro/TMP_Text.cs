// Stand-in for TextMeshPro's TMP_Text, TextMeshProUGUI, TextMeshPro and FontStyles (TMPro): the text, font and
// style held as data. Nothing is drawn; the text's size is estimated from its length and font size (a glyph
// advances half the font size, a line is 1.2 font sizes high, rich-text tags take no room, lines wrap at the rect's
// width): preferredWidth/Height on demand, textBounds at the last mesh update (ForceMeshUpdate or the end-of-frame
// rebuild), as in TextMeshPro.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32,
        Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512,
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        const float AdvancePerSize = 0.5f, LineHeightPerSize = 1.2f;
        static readonly Regex s_Tags = new Regex("<[^<>]*>");

        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] protected float m_fontSize = 36f;

        Bounds m_TextBounds;

        public virtual string text
        {
            get => m_text;
            set { value ??= ""; if (m_text == value) return; m_text = value; SetVerticesDirty(); }
        }

        public TMP_FontAsset font
        {
            get => m_fontAsset;
            set { if (m_fontAsset == value) return; m_fontAsset = value; SetAllDirty(); }
        }

        public FontStyles fontStyle
        {
            get => m_fontStyle;
            set { if (m_fontStyle == value) return; m_fontStyle = value; SetVerticesDirty(); }
        }

        public void SetText(string sourceText) => text = sourceText;

        // the visible lines' widths (tags stripped), unwrapped
        List<float> LineWidths()
        {
            var widths = new List<float>();
            foreach (var line in s_Tags.Replace(m_text ?? "", "").Split('\n'))
                widths.Add(line.TrimEnd('\r').Length * m_fontSize * AdvancePerSize);
            return widths;
        }

        public float preferredWidth
        {
            get
            {
                float w = 0f;
                foreach (var lw in LineWidths()) w = Mathf.Max(w, lw);
                return w;
            }
        }

        public float preferredHeight => LineCount(RectWidth) * m_fontSize * LineHeightPerSize;

        float RectWidth => rectTransform != null ? rectTransform.rect.width : 0f;

        int LineCount(float wrapWidth)
        {
            int n = 0;
            foreach (var lw in LineWidths())
                n += wrapWidth > 0f && lw > wrapWidth ? Mathf.CeilToInt(lw / wrapWidth) : 1;
            return n;
        }

        public Bounds textBounds => m_TextBounds;

        public void ForceMeshUpdate() => UpdateTextBounds();

        // the text block, top-left aligned in the rect, wrapped at its width
        void UpdateTextBounds()
        {
            var r = rectTransform != null ? rectTransform.rect : Rect.zero;
            float w = preferredWidth;
            if (r.width > 0f) w = Mathf.Min(w, r.width);
            float h = LineCount(r.width) * m_fontSize * LineHeightPerSize;
            if (string.IsNullOrEmpty(m_text)) { w = 0f; h = 0f; }
            m_TextBounds = new Bounds(new Vector3(r.xMin + w * 0.5f, r.yMax - h * 0.5f, 0f), new Vector3(w, h, 0f));
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            UpdateTextBounds();
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    // the world-space variant (a MeshRenderer in Unity); same data here
    public class TextMeshPro : TMP_Text
    {
    }
}
