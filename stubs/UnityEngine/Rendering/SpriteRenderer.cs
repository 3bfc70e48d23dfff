// Stand-in for Unity's SpriteRenderer (UnityEngine): the sprite, tint, flips and drawn size it holds; its bounds come
// from the sprite (stretched to `size` when a size was set, mirrored by the flips). Nothing is drawn.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        Sprite m_Sprite;
        Vector2 m_Size;
        bool m_HasSize;

        public SpriteRenderer() { sharedMaterial = Material.SpritesDefault; }

        public Sprite sprite
        {
            get => m_Sprite;
            set { m_Sprite = value; m_HasSize = false; }
        }

        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }

        // The drawn size in local units: the sprite's own size until a size is set.
        public Vector2 size
        {
            get
            {
                if (m_HasSize) return m_Size;
                return m_Sprite != null ? (Vector2)m_Sprite.bounds.size : Vector2.zero;
            }
            set { m_Size = value; m_HasSize = true; }
        }

        internal override Bounds LocalBounds
        {
            get
            {
                if (m_Sprite == null) return base.LocalBounds;
                Bounds sb = m_Sprite.bounds;
                Vector3 c = sb.center, s = sb.size;
                if (m_HasSize)
                {
                    if (s.x != 0f) c.x *= m_Size.x / s.x;
                    if (s.y != 0f) c.y *= m_Size.y / s.y;
                    s.x = m_Size.x; s.y = m_Size.y;
                }
                if (flipX) c.x = -c.x;
                if (flipY) c.y = -c.y;
                return new Bounds(c, s);
            }
        }
    }
}
