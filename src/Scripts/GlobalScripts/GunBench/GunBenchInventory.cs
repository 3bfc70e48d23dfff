using System.Collections.Generic;
using InventorySystem;
using UnityEngine;

/// <summary>
/// Fixed set of eight weapon-part slots. The base slot count must equal the length of slotTypeMap.
/// </summary>
public class GunBenchInventory : SlotGroup
{
    /// <summary>
    /// The slot index selects the part type that slot takes. The last three entries are extra slots
    /// that are opened by count, not by mask.
    /// </summary>
    RangedWeaponSlotType[] slotTypeMap = new RangedWeaponSlotType[8] {
        RangedWeaponSlotType.Sight,
        RangedWeaponSlotType.Buttstock,
        RangedWeaponSlotType.Main,
        RangedWeaponSlotType.Barrel,
        RangedWeaponSlotType.Magazine,
        RangedWeaponSlotType.Additional,
        RangedWeaponSlotType.Additional,
        RangedWeaponSlotType.Additional,
    };
    
    public GunBenchInventory() : base(8, new ItemInventoryData[0], InventorySlotType.Bag) {}

    /// <summary>
    /// Extra slots ignore the mask and open in index order up to maxAdditional. Example: with 2,
    /// slots 5 and 6 open and slot 7 closes. Every other slot opens only when its type flag is set
    /// in mask.
    /// </summary>
    public void SetupSlotsByMask(RangedWeaponSlotType mask, int maxAdditional)
    {
        int additionalCounter = 0;
        for (int i = 0; i < slots.Count; i++)
        {
            // установить слот только если он совпадает с маской
            // при этом ограничив количество дополнительных слотов
            if (slotTypeMap[i] == RangedWeaponSlotType.Additional)
            {
                if (additionalCounter < maxAdditional)
                {
                    slots[i].SetOpen(true);
                    additionalCounter++;
                }
                else
                {
                    slots[i].SetOpen(false);
                }
            }
            
            else if (mask.HasFlag(slotTypeMap[i]))
            {
                slots[i].SetOpen(true);
            }
            else
            {
                slots[i].SetOpen(false);
            }           
        }
    }

    /// <summary>
    /// Items in closed slots are kept.
    /// </summary>
    public void RemoveAllItems()
    {
        foreach (var slot in slots)
        {
            if (slot.IsBusy && slot.isOpen)
            {
                slot.RemoveItemInSlot();
            }
        }
    }

    /// <summary>
    /// Items that are not a WeaponPart are only logged and skipped, so the result can be shorter
    /// than the number of busy slots.
    /// </summary>
    public WeaponPart[] GetAllWeaponParts()
    {
        List<WeaponPart> result = new List<WeaponPart>();

        foreach (var slot in slots)
        {
            if (slot.IsBusy)
            {
                if (slot.Item.data is WeaponPart part)
                {
                    result.Add(part);
                }
                else
                {
                    Debug.Log("not a weapon part");
                }
            }
        }

        return result.ToArray();
    }
    
    /// <summary>
    /// возвращает все предметы в заначку
    /// </summary>
    public void DropAll()
    {
        // Each item goes to the player's bag. If the bag refuses it, the item is dropped at the
        // player's position in the current location. Closed slots are emptied too.
        var inv = PlayerManager.instancePlayer.inventory;
        foreach (var slot in slots)
        {
            if (slot.IsBusy)
            {
                if (!InventoryUtility.TryAddItem(slot.Item, inv.Bag))
                {
                    ItemDroperHelper.DropSlotItem(slot.Item, ZoneManager.Instance.actualLocation, PlayerManager.instancePlayer.transform.position);
                }
                
                slot.RemoveItemInSlot();
            }
        }
    }

    /// <summary>
    /// Returns null when the item is not a WeaponPart or no slot fits. A part only fits a slot
    /// whose mapped type equals its partType exactly.
    /// </summary>
    public ResultAddItem IsCanAddItem(SlotItem data, bool isCanSwap = false)
    {
        if (data == null || data.data == null)
            return null;

        WeaponPart newPart = data.data as WeaponPart;
        if (newPart == null)
        {
            return null;
        }

        // проверка на стакаемость
        if (data.data.IsStackable)
        {
            for (int i = 0; i < slots.Count; i++)
            {
                var it = slots[i];
                // Ищем открытый слот в который можно добавить:
                if (
                    it.isOpen &&
                    (
                        // Слот не занят (для стакаемых предметов в не зависимости от isCanSwap так как не будет очищения слота)
                        // Или имеет предмет того же вида
                        !it.IsBusy || it.Item.data.Id == data.data.Id
                    ) &&
                    (!it.IsBusy || !it.Item.IsStackFull) &&

                    (
                        // Является слотом сумки
                        it.slotType.HasFlag(InventorySlotType.Bag) ||
                            // Или может хранить данный тип предмета
                        it.CanSetItemOfType(data.data)
                    ) &&

                    // в зависимости от типа оружия номер слота должен совпадать с его типом
                    newPart.partType == slotTypeMap[i]
                )
                {
                    int newAmount = it.IsBusy ? it.Item.amount + data.amount : data.amount;
                    
                    int leftAmount = 0;
                    // Example: with a limit of 10, a slot holding 7 and 5 being added, the slot
                    // gets 10 and 2 are left over.
                    if (newAmount >= data.data.limitItemsInPack)
                    {
                        leftAmount = newAmount - data.data.limitItemsInPack;
                        newAmount = data.data.limitItemsInPack;
                    }
                    
                    return new ResultAddItem()
                    {
                        item = data.GetClone(),
                        slot = it,
                        newAmountItem = newAmount,
                        lastAmountItem = leftAmount
                    };
                }
            }
        }

        // Used for non-stackable parts, or when no stack accepted the part. With isCanSwap a busy
        // slot may be returned so its item can be replaced.
        for (int i = 0; i < slots.Count; i++)
        {
            var it = slots[i];
            // Ищем открытый и не занятый слот в который можно добавить:
            if (
                it.isOpen && (
                    isCanSwap ||
                    // Слот не занят или вообще его можно менять
                    !it.IsBusy
                ) && (
                    // Является слотом сумки
                    it.slotType.HasFlag(InventorySlotType.Bag) ||
                    // Или может хранить данный тип предмета
                    it.CanSetItemOfType(data.data)
                ) &&

                // в зависимости от типа оружия номер слота должен совпадать с его типом
                    newPart.partType == slotTypeMap[i]
            )
            {
                return new ResultAddItem()
                {
                    item = data.GetClone(),
                    slot = it,
                    newAmountItem = data.amount,
                    lastAmountItem = 0
                };
            }
        }
        return null;
    }
}
