using UnityEngine;

/// <summary>
/// A perk: a player stat that intelligence upgrades level by level. Each level multiplies the stat by
/// multiplayerPerLevel percent (PerksSaveData.TryGetPerkMultiplier). Loaded from Resources "Data" by PerksDatabase.
/// </summary>
[CreateAssetMenu(fileName = "Perk", menuName = "ItemsData/Perk")]
public class PerkData : ScriptableObject
{
    public UnitStat stat;
    [Tooltip("Прирост стата за уровень, %")]
    public float multiplayerPerLevel = 5f;
    [Tooltip("Цена уровня в интеллекте")]
    public int upgradeCost = 100;
    public int maxPerkLevel = 5;

    [Tooltip("Предмет, которым открывается перк")]
    public ItemData unlockItem;

    public Sprite icon;
    public int nameLocID;
    public int descriptionLocID;
    public int descriptionLocIDIfLocked;
}

// PickableObject names this namespace (perk pickups); the perk types are global, as PerksDatabase needs.
namespace Perks
{
}
