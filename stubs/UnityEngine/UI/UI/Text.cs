// Stand-in for Unity's legacy Text (UnityEngine.UI): the string and font held as data; its preferred size is
// estimated as TMP_Text's stand-in does (a character half the font size wide, lines 1.2 font sizes high, wrapped at
// the rect's width).
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;

        public virtual string text
        {
            get => m_Text;
            set { value ??= ""; if (m_Text == value) return; m_Text = value; SetVerticesDirty(); }
        }
        public Font font { get => m_Font; set { m_Font = value; SetAllDirty(); } }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }

        public float preferredWidth
        {
            get { float w = 0; foreach (var line in m_Text.Split('\n')) w = Mathf.Max(w, line.Length * m_FontSize * 0.5f); return w; }
        }

        public float preferredHeight
        {
            get
            {
                float width = rectTransform.rect.width, charW = m_FontSize * 0.5f;
                int lines = 0;
                foreach (var line in m_Text.Split('\n'))
                    lines += width > charW ? Mathf.Max(1, Mathf.CeilToInt(line.Length * charW / width)) : 1;
                return lines * m_FontSize * 1.2f;
            }
        }
    }
}
