/*
 * Returns a random prefab from itemList. The generator is created on first use, or replaced by
 * InitRandom.
 */
using UnityEngine;

public class RandomItem : MonoBehaviour, IUsePredictableRandom
{
    public GameObject[] itemList;

    private ThreadRandom _random = null;
    /// <summary>
    /// Created lazily, so GetRandomPrefab works even if InitRandom was never called.
    /// </summary>
    private ThreadRandom Random => _random != null ? _random : _random = new ThreadRandom();
    
    
    public GameObject GetRandomPrefab()
    {
        return itemList[Random.Range(0, itemList.Length)];
    }

    public void InitRandom()
    {
        _random = new ThreadRandom();
    }
}
