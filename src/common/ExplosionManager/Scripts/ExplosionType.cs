/// <summary>
/// Explosion trigger: on a timer or on collision.
/// </summary>
public enum ExplosionType
{
    Timer,
    OnCollision
}
