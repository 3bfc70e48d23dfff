/// <summary>
/// Contract for screens set up through a single Init call.
/// </summary>
public interface IScreenInit
{
    void Init();
}
