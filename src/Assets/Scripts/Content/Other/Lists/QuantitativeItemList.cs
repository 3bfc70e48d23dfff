/*
 * Asset of items, each with a minimum and maximum amount. RandomizeAmountLoots rolls a hidden
 * amount for every entry. Clone builds a new instance with new entries that copy the rolled amount
 * and bounds but share the ItemData references.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[CreateAssetMenu(fileName = "QuantitativeItemList", menuName = "MissionConfig/QuantitativeItemList")]
public class QuantitativeItemList : ScriptableObject
{
    [Serializable]
    public class QuantitativeItemData
    {
        public int maxAmount = 1;
        public int minAmount;
        [HideInInspector]
        public int amount;
        public ItemData item;
    }

    public List<QuantitativeItemData> items;

    public void RandomizeAmountLoots(ThreadRandom random)
    {
        for (int index = 0; index < items.Count; index++)
        {
            // ThreadRandom.Int includes both bounds, so the defaults of min 0 and max 1 roll 0 or
            // 1. An entry with min above max makes the roll throw.
            items[index].amount = random.Int(items[index].minAmount, items[index].maxAmount);
        }
    }

    public QuantitativeItemList Clone()
    {
        QuantitativeItemList list = CreateInstance<QuantitativeItemList>();

        list.items = new List<QuantitativeItemData>(items.Count);

        for (int i = 0; i < items.Count; i++)
        {
            list.items.Add(new QuantitativeItemData
            {
                amount = items[i].amount,
                item = items[i].item,
                minAmount = items[i].minAmount,
                maxAmount = items[i].maxAmount,
            });
        }

        return list;
    }
}
