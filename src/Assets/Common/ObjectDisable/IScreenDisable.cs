/// <summary>
/// Contract for screens that can be disabled through one Disable call.
/// </summary>
public interface IScreenDisable
{
    void Disable();
}
