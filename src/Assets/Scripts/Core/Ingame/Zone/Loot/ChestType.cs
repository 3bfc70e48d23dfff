using System;

/// <summary>
/// Kind of loot container a zone fills (ZoneChestProps): furniture, then chests by rarity.
/// </summary>
[Serializable]
public enum ChestType
{
    Furniture,
    CommonChest,
    RareChest,
    EpicChest
}
