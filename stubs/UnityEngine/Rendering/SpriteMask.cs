// Stand-in for Unity's SpriteMask (UnityEngine): a renderer that holds the sprite whose shape masks other sprites;
// its bounds come from that sprite. Nothing is masked or drawn.
namespace UnityEngine
{
    public class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }

        internal override Bounds LocalBounds => sprite != null ? sprite.bounds : base.LocalBounds;
    }
}
