/*
 * Builds a shop's stock and prices. GetItemsForShopInstance uses the given random source to draw
 * one item per slot, from either the zone's shop list or the slot's special lists. The two price
 * methods scale an item's moneySellValue by the shop ratio and by the player's ShopDiscount
 * passive effects.
 */
using System.Collections.Generic;
using UnityEngine;

using InventorySystem;

public static class ShopUtility
{
    public static SlotItem[] GetItemsForShopInstance(ShopSettings settings, 
                                                     ThreadRandom random)
    {
        List<LootListItem> zoneAndDefaultItems = new List<LootListItem>();
        // Without a zone config, the error is logged and the list stays empty, so LevelList slots
        // yield nothing.
        if (ZoneManager.Instance == null || ZoneManager.Instance.ZoneConfig == null)
        {
            Debug.LogError("error get zone config");
        }
        else
        {
            zoneAndDefaultItems =  ZoneManager.Instance.ZoneConfig.zoneConfig.GetAllShopItems();
        }
        

        zoneAndDefaultItems.Shuffle(random);
        List<SlotItem> toReturn =new List<SlotItem>(settings.slots.Count);
        
        for (int i = 0; i < settings.slots.Count; i++)
        {
            ShopSlot config = settings.slots[i];
            LootListItem selected = null;
            switch (config.itemsSource)
            {   
                case ChestSlotItemSourceType.LevelList:
                    if(zoneAndDefaultItems.Count >= 1)
                        selected = zoneAndDefaultItems[random.Range(0, zoneAndDefaultItems.Count)];
                    break;
                case ChestSlotItemSourceType.SpecialList:
                {
                    var items  = settings.GetAllSpecialItems(i);
                    // An empty special list skips the slot, so the returned array can be shorter
                    // than slots and its indices need not match slot indices.
                    if(items.Count < 1) continue;
                    items.Shuffle(random);
                    selected = items[random.Range(0, items.Count)];
                    break;
                }
            }

            

            if (selected != null)
            {
                // The stock amount is drawn between the entry's minMaxAmount bounds.
                SlotItem insert = new SlotItem(selected.item, random.Int(selected.minMaxAmount.minValue, selected.minMaxAmount.maxValue));
                toReturn.Add(insert);
            }
        }
 
        return toReturn.ToArray();
    }
    public static int GetSellPrice(ItemData item, ShopSettings settings)
    {
        List<IPassiveEffect> listEff = PlayerManager.instancePlayer.GetPassiveEffects(PassiveEffectType.ShopDiscount);
        
        float shopDis = 0;
        if (listEff != null)
        {
            foreach (var eff in listEff)
            {
                ShopDiscount passive = eff as ShopDiscount;
                shopDis += passive.moneyDiscountAmount;
            }
        }
        
        // Discounts add up as percentages: moneySellValue 100, sellRatio 1 and discounts of 10 and
        // 5 give 100 - 100*0.15 = 85.
        float priceShopSellFinish = item.moneySellValue * settings.sellRatio;
        
        // A result below 0.05 is raised to 0.05 and the int cast truncates it to 0, so the price
        // never goes negative.
        return (int)Mathf.Clamp(priceShopSellFinish - (priceShopSellFinish * (shopDis * 0.01F)), 0.05F, int.MaxValue);
    }

    public static int GetBuyPrice(ItemData item, ShopSettings settings)
    {
        List<IPassiveEffect> listEff = PlayerManager.instancePlayer.GetPassiveEffects(PassiveEffectType.ShopDiscount);
        
        float shopCharge = 0;
        if (listEff != null)
        {
            foreach (var eff in listEff)
            {
                ShopDiscount passive = eff as ShopDiscount;
                shopCharge += passive.moneyOverchargeAmount;
            }
        }
        
        // Overcharges add up as percentages and the result is truncated: moneySellValue 100,
        // buyRatio 1.5 and an overcharge of 20 give 150 + 30 = 180.
        float priceShopBuyFinish = item.moneySellValue * settings.buyRatio;
        
        return (int)(priceShopBuyFinish + priceShopBuyFinish * (shopCharge * 0.01F));
    }
}
