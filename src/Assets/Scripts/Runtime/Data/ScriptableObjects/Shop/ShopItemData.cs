/*
 * Serializable record of an item with a stock amount and a sell value. The empty constructor
 * leaves item null and both numbers zero.
 */
using UnityEngine;
using System;


    [Serializable]
    public class ShopItemData
    {
        public ItemData item = null;
        public int amount = 0;
        public int sellValue = 0;

        public ShopItemData()
        {
        }
        
        public ShopItemData(ItemData item, int amount, int sellValue)
        {
            this.item = item;
            this.amount = amount;
            this.sellValue = sellValue;
        }
    }
