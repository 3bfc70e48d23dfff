/// <summary>
/// Contract letting callers ask whether an object is currently invulnerable.
/// </summary>
public interface IInvulnerable
{
    bool IsInvulnerable();
}
