/*
 * Per-zone chest loot settings: four ZoneChestData entries for furniture, common, rare and epic
 * chests. OnValidate has PercentHelper adjust the three non-furniture entries together.
 * GetChestsData clones those three and passes the clones, together with the requested chest count,
 * to PercentHelper. ZoneChestData flattens its item lists into one array for lookups by chest
 * type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ZoneChestProps
{
    [Header("Лут")]
    public ZoneChestData furnitureItems;

    public ZoneChestData commonItems;

    public ZoneChestData rareItems;

    public ZoneChestData epicItems;

    public void OnValidate()
    {
        // Furniture items are left out of the adjustment.
        PercentHelper.AdjustItems(commonItems, rareItems, epicItems);
    }

    public ZoneChestData[] GetChestsData(int amountChests)
    {
        List<ZoneChestData> nonFurnitureChestsData = new List<ZoneChestData>();
        // PercentHelper works on clones, so the copied scalar fields are not written back to the
        // configured entries; itemLists is still the same array.
        nonFurnitureChestsData.Add((commonItems).Clone());
        nonFurnitureChestsData.Add(rareItems.Clone());
        nonFurnitureChestsData.Add(epicItems.Clone());

        PercentHelper.GetChestDataOfPercents(nonFurnitureChestsData, amountChests);
        return nonFurnitureChestsData.ToArray();
    }

    /// <summary>
    /// Returns a new list, so callers can change it without touching the configured arrays.
    /// </summary>
    public List<LootListItem> GetCommonItemsOfType(ChestType type)
    {
        ZoneChestData chestData = null;
        switch (type)
        {
            case ChestType.Furniture:
                chestData = furnitureItems;
                break;
            case ChestType.CommonChest:
                chestData = commonItems;
                break;
            case ChestType.RareChest:
                chestData = rareItems;
                break;
            case ChestType.EpicChest:
                chestData = epicItems;
                break;
        }

        return new List<LootListItem>(chestData.GetAllItems());
    }
}

[Serializable]
public class ZoneChestData : ListPoint
{
    public ChestType type;
    public ZoneItemsList[] itemLists;

    [HideInInspector]
    public int amount;
    [HideInInspector]
    public float procents;

    /// <summary>
    /// Shallow copy: procents is not copied, and itemLists refers to the same array.
    /// </summary>
    public ZoneChestData Clone()
    {
        ZoneChestData newChest = new ZoneChestData();
        newChest.type = this.type;
        newChest.amount = this.amount;
        newChest.probability = probability;
        newChest.itemLists = itemLists;
        return newChest;
    }

    public LootListItem[] GetAllItems()
    {
        // Null or empty itemLists give an empty array.
        if (itemLists == null || itemLists.Length == 0)
            return new LootListItem[0];
        // Counts first so the result is allocated once, then copies in list order; for example,
        // lists of 2 and 3 items give 5 entries, with the second list at indexes 2 to 4.
        int amountItems = 0;
        foreach (var oneList in itemLists)
        {
            amountItems += oneList.items.Length;
        }

        LootListItem[] items = new LootListItem[amountItems];
        int indexToAdd = 0;
        foreach (var oneList in itemLists)
        {
            foreach (var item in oneList.items)
            {
                items[indexToAdd] = item;
                indexToAdd++;
            }
        }

        return items;
    }
}
