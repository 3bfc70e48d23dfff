// Stand-in for Unity's Sprite (UnityEngine): a rectangle of a texture with a pivot and a pixels-per-unit scale, from
// which its local bounds are computed. A blank placeholder sprite is a 4x4-pixel rect of a blank 4x4 texture,
// pivot in the centre, 100 pixels per unit.
namespace UnityEngine
{
    public class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect = new Rect(0f, 0f, 4f, 4f);
        Vector2 m_Pivot = new Vector2(2f, 2f);
        float m_PixelsPerUnit = 100f;

        // Blank placeholder sprite (what Resources hands out for a missing path).
        Sprite() { }

        public Texture2D texture
        {
            get
            {
                if (m_Texture == null) m_Texture = new Texture2D((int)m_Rect.width, (int)m_Rect.height, TextureFormat.RGBA32, false) { name = name };
                return m_Texture;
            }
        }

        public Rect rect => m_Rect;

        // Pivot in pixels from the rect's bottom-left corner.
        public Vector2 pivot => m_Pivot;

        public float pixelsPerUnit => m_PixelsPerUnit;

        // Local-space bounds: the rect scaled to world units, placed so the pivot sits at the origin.
        public Bounds bounds
        {
            get
            {
                Vector2 size = new Vector2(m_Rect.width, m_Rect.height) / m_PixelsPerUnit;
                Vector2 center = size * 0.5f - m_Pivot / m_PixelsPerUnit;
                return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0.2f));
            }
        }
    }
}
