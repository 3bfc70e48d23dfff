using UnityEngine;

/// <summary>
/// Settings of an exploding thing (a thrown knife, a grenade): blast radius and its prefab.
/// </summary>
public abstract class ExplosiveItem : ScriptableObject
{
    [Tooltip("Радиус взрыва, юнитов")]
    public float explosionRadius = 2f;
    [Tooltip("Префаб взрыва")]
    public GameObject explosionPrefab;
}
