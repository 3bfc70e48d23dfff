/// <summary>
/// Contract to destroy an object after a given float time.
/// </summary>
public interface IGameObjectDestroy
{
    void Destroy(float time);
}
