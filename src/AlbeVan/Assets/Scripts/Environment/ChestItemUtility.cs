using UnityEngine;

/// <summary>
/// Prefabs of what chests, altars, breakable objects and the zone restore put on the floor: a dropped item
/// (PickableObject showing an ItemData), money and intelligence. Loaded from Resources.
/// </summary>
public static class ChestItemUtility
{
    public const string DroppableItemPath = "Prefabs/Pickable/DroppedItem";
    public const string MoneyPath = "Prefabs/Pickable/Money";
    public const string IntelligencePath = "Prefabs/Pickable/Intelligence";

    private static GameObject droppableItem;
    private static GameObject moneyPrefab;
    private static GameObject intelligencePrefab;

    public static GameObject DroppableItem => Load(ref droppableItem, DroppableItemPath);

    public static GameObject money => Load(ref moneyPrefab, MoneyPath);

    public static GameObject intelligence => Load(ref intelligencePrefab, IntelligencePath);

    /// <summary>
    /// Loads the prefab on first use and keeps it in the given field. A failed load logs an error
    /// and returns null, and the field stays null, so the next access asks Resources again.
    /// </summary>
    private static GameObject Load(ref GameObject prefab, string path)
    {
        if (prefab == null)
        {
            prefab = Resources.Load<GameObject>(path);
            if (prefab == null)
            {
                Debug.LogError("Pickable prefab not found: " + path);
            }
        }
        return prefab;
    }
}
