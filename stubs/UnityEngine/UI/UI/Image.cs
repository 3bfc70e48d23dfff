// Stand-in for Unity's Image (UnityEngine.UI): the sprite and fill amount held as data.
namespace UnityEngine.UI
{
    /// <summary>
    /// Meshes as Graphic's default quad, unlike Unity's Image, whose mesh follows the sprite and
    /// fillAmount.
    /// </summary>
    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); }
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set { float v = Mathf.Clamp01(value); if (v == m_FillAmount) return; m_FillAmount = v; SetVerticesDirty(); }
        }
    }
}
