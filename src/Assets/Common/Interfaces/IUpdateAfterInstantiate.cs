/// <summary>
/// Update hook receiving the parent Room after an object is instantiated.
/// </summary>
public interface IUpdateAfterInstantiate
{
    void AfterInstantiateUpdate(Room parentRoom);
}
