/*
 * Asset listing a zone's loot entries, with inspector buttons for bulk editing. AddItems turns
 * each ItemData in itemsToAdd into a new entry with an amount range of 1 to 1, then empties
 * itemsToAdd. Copy and Paste go through ListItemHelper. Copy and the three Set buttons act on the
 * inclusive index range in firstAndLastIndex. Each Set button writes one field of the template
 * entry into every entry in that range.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ZoneItemList", menuName = "MissionConfig/ZoneItemList")]
public class ZoneItemsList : ScriptableObject
{
    public ItemData[] itemsToAdd;

    [InspectorButton("AddItems")]
    public bool addItems;

    public LootListItem[] items;

    [Space]
    public Vector2Int firstAndLastIndex;

    [InspectorButton("Copy")]
    public bool copy;

    [InspectorButton("Paste")]
    public bool paste;

    [Space]
    [InspectorButton("SetAmount")]
    public bool setAmount;

    [InspectorButton("SetProbability")]
    public bool setProbability;
    
    [InspectorButton("SetUnique")]
    public bool setUnique;
    
    public LootListItem template;

    public void Copy()
    {
        // Rejects a negative start or a start after the end; an end past the array is not checked
        // here.
        if (firstAndLastIndex.x < 0 || firstAndLastIndex.x > firstAndLastIndex.y)
        {
            Debug.Log($"Cant copy, wrong indexes");
            return;
        }
        ListItemHelper.CopyItems(items, firstAndLastIndex.x, firstAndLastIndex.y);
    }

    public void Paste()
    {
        // The array is replaced by whatever ListItemHelper returns.
        items = ListItemHelper.AddCopied(items);
    }

    public List<LootListItem> GetItemsOfRarityAndLootType(RarityType rt, LootType lt)
    {
        // Filters a copy of items, so changes to the returned list do not touch the asset's array.
        return new List<LootListItem>(items).FindAll(x => x.item.rarity == rt && x.item.lootType == lt);
    }
    
    public void AddItems()
    {
        if (itemsToAdd == null || itemsToAdd.Length < 1)
        {
            return;
        }

        var newItems = new List<LootListItem>(items);
        foreach (var itemData in itemsToAdd)
        {
            newItems.Add(new LootListItem
            {
                item = itemData,
                minMaxAmount = new RangedInt
                {
                    minValue = 1,
                    maxValue = 1
                },
            });
        }
        items = newItems.ToArray();
        itemsToAdd = new ItemData[0];
    }
    
    public void SetAmount()
    {
        // The range is inclusive; for example, x 2 and y 4 update entries 2, 3 and 4. The loop
        // stops at the first index outside the array, so a negative start changes nothing and an
        // end past the array is clipped.
        for (int i = firstAndLastIndex.x; i <= firstAndLastIndex.y; i++)
        {
            if (i < 0 || i >= items.Length)
            {
                break;
            }
            items[i].minMaxAmount = new RangedInt(template.minMaxAmount.minValue, template.minMaxAmount.maxValue);
        }
    }
    
    public void SetProbability()
    {
        // Uses the same inclusive, clipped range as SetAmount.
        for (int i = firstAndLastIndex.x; i <= firstAndLastIndex.y; i++)
        {
            if (i < 0 || i >= items.Length)
            {
                break;
            }
            items[i].probability = template.probability;
        }
    }
    
    public void SetUnique()
    {
        // Uses the same inclusive, clipped range as SetAmount.
        for (int i = firstAndLastIndex.x; i <= firstAndLastIndex.y; i++)
        {
            if (i < 0 || i >= items.Length)
            {
                break;
            }
            items[i].unique = template.unique;
        }
    }
}
