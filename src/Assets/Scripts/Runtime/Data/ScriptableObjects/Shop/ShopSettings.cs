/*
 * Shop-wide tuning: price multipliers, per-slot rules and fallback special lists.
 * GetAllSpecialItems merges the item lists a slot draws from.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ShopSettings
{
    public ZoneItemsList[] specialLists;
    [Tooltip("Множитель для цены покупки в магазин")]
    [Range(0, 3)]
    public float buyRatio = 1;
    [Tooltip("Множитель для цены продажи из магазина")]
    [Range(0, 3)]
    public float sellRatio = 1;
    
    public List<ShopSlot> slots = new List<ShopSlot>();

    public List<LootListItem> GetAllSpecialItems(int slotIdx)
    {
        ShopSlot slot = slots[slotIdx];
        List<LootListItem> listItem = new List<LootListItem>();
        // A slot with its own non-empty lists uses only those, and otherwise the shop-wide lists
        // apply. Null lists are skipped and duplicate items are kept.
        if (slot.specialLists == null || slot.specialLists.Length < 1)
        {
            foreach (var list in specialLists)
            {
                if (list != null)
                    listItem.AddRange(list.items);
            }
            return listItem;
        }
        

        foreach (var list in slot.specialLists)
        {
            if (list != null)
                listItem.AddRange(list.items);
        }

        return listItem;
    } 
}
