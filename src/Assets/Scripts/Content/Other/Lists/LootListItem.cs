using System;
using UnityEngine;

/// <summary>
/// An entry of an item list (zone loot, chest special items, shop lists): the item, its chance in percents, the
/// range of its amount and whether it may drop only once per zone.
/// </summary>
[Serializable]
public class LootListItem : ListPoint
{
    public ItemData item;
    public RangedInt minMaxAmount = new RangedInt(1, 1);
    [Tooltip("Выпадает не больше одного раза за зону")]
    public bool unique;

    [HideInInspector]
    public int amount = 1;

    /// <summary>
    /// Rolls the amount of this entry in its range.
    /// </summary>
    public void RandomizeAmountLoot(ThreadRandom random)
    {
        RandomizeAmountLoot(1f, random);
    }

    /// <summary>
    /// Rolls the amount in the range scaled by multiplier (at least 1; never more than a stack).
    /// </summary>
    public void RandomizeAmountLoot(float multiplier, ThreadRandom random)
    {
        int min = Mathf.Min(minMaxAmount.minValue, minMaxAmount.maxValue);
        int max = Mathf.Max(minMaxAmount.minValue, minMaxAmount.maxValue);
        int rolled = random != null ? random.Int(min, max) : UnityEngine.Random.Range(min, max + 1);
        amount = Mathf.Max(1, Mathf.RoundToInt(rolled * multiplier));
        if (item != null && item.limitItemsInPack > 0)
        {
            amount = Mathf.Min(amount, item.limitItemsInPack);
        }
    }
}
