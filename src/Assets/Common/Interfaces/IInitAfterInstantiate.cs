/// <summary>
/// Initialisation hook receiving the parent Room after an object is instantiated.
/// </summary>
public interface IInitAfterInstantiate
{
    void AfterInstantiateInit(Room parentRoom);
}
