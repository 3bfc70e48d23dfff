using System.Collections.Generic;
using UnityEngine;

// Pool of often spawned objects (bullets, shells, effects) of a zone: a returned object is switched off and kept
// for the next GetObject of the same prefab instead of being destroyed.
public class ObjectsPool
{
    public const int DefaultPoolSize = 3;

    private readonly Dictionary<GameObject, Stack<GameObject>> freeObjects = new Dictionary<GameObject, Stack<GameObject>>();
    private readonly Dictionary<GameObject, GameObject> prefabOfInstance = new Dictionary<GameObject, GameObject>();
    private Transform container;

    private Transform Container
    {
        get
        {
            if (container == null)
                container = new GameObject("ObjectsPool").transform;
            return container;
        }
    }

    // A pool of DefaultPoolSize objects for each prefab
    public void AddNewPools(GameObject[] prefabs)
    {
        if (prefabs == null) return;
        foreach (GameObject prefab in prefabs)
        {
            if (prefab != null) InitializeNewPool(prefab, DefaultPoolSize);
        }
    }

    // Makes sure the pool of the prefab holds at least size free objects
    public void InitializeNewPool(GameObject prefab, int size)
    {
        if (prefab == null) return;
        Stack<GameObject> free = GetFree(prefab);
        while (free.Count < size)
        {
            GameObject obj = Create(prefab);
            obj.SetActive(false);
            free.Push(obj);
        }
    }

    // A switched-on object of the prefab: a free one of the pool, or a new one
    public GameObject GetObject(GameObject prefab)
    {
        if (prefab == null) return null;
        Stack<GameObject> free = GetFree(prefab);
        GameObject obj = null;
        while (free.Count > 0 && obj == null)
        {
            obj = free.Pop();
            if (obj == null) prefabOfInstance.Remove(obj); // destroyed meanwhile (scene change): skipped
        }
        if (obj == null)
            obj = Create(prefab);
        obj.SetActive(true);
        return obj;
    }

    public T GetObject<T>(T prefab) where T : Component
    {
        if (prefab == null) return null;
        return GetObject(prefab.gameObject).GetComponent<T>();
    }

    public T GetObject<T>(GameObject prefab) where T : Component
    {
        GameObject obj = GetObject(prefab);
        return obj != null ? obj.GetComponent<T>() : null;
    }

    // Switches the object off and keeps it; an object that did not come from the pool is destroyed
    public void ReturnObject(GameObject obj)
    {
        if (obj == null) return;
        if (!prefabOfInstance.TryGetValue(obj, out GameObject prefab))
        {
            Object.Destroy(obj);
            return;
        }
        obj.SetActive(false);
        if (obj.transform.parent != Container)
            obj.transform.SetParent(Container, false);
        Stack<GameObject> free = GetFree(prefab);
        if (!free.Contains(obj))
            free.Push(obj);
    }

    private Stack<GameObject> GetFree(GameObject prefab)
    {
        if (!freeObjects.TryGetValue(prefab, out Stack<GameObject> free))
        {
            free = new Stack<GameObject>();
            freeObjects[prefab] = free;
        }
        return free;
    }

    private GameObject Create(GameObject prefab)
    {
        GameObject obj = Object.Instantiate(prefab, Container);
        obj.name = prefab.name;
        prefabOfInstance[obj] = prefab;
        return obj;
    }
}
