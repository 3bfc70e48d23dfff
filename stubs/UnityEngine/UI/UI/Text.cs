// Stand-in for Unity's legacy Text (UnityEngine.UI): the string and font held as data.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;

        public virtual string text
        {
            get => m_Text;
            set { value ??= ""; if (m_Text == value) return; m_Text = value; SetVerticesDirty(); }
        }
        public Font font { get => m_Font; set { m_Font = value; SetAllDirty(); } }
    }
}
