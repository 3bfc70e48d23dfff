/// <summary>
/// Generic factory delegate an object pool can call to create new T instances.
/// </summary>
public delegate T ObjectPoolerInstantiator<T>();
