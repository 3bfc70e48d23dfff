/*
 * Gameplay event contract for objects that change their sprite.
 */
namespace GamePlayEvents
{
    public interface IChangeSprite
    {
        void ChangeSprite();
    }
}
