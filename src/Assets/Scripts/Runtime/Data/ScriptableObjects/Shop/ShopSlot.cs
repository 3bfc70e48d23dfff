/*
 * Per-slot shop rules: the item source, optional lists that replace the shop's own, and an
 * infinite-items flag.
 */
using InventorySystem;
using UnityEngine;

[System.Serializable]
public class ShopSlot
{
    public ChestSlotItemSourceType itemsSource = ChestSlotItemSourceType.SpecialList;
    public ZoneItemsList[] specialLists;
    public bool infiniteItems = true;
}
