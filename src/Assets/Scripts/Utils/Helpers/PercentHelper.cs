using System.Collections.Generic;
using UnityEngine;

// Lists whose entries carry a chance in percents (ListPoint.probability)
public static class PercentHelper
{
    // One entry picked by its percents: an entry of 30 comes in 30 rolls of 100. When the percents add up to less
    // than 100 the rest is the chance of none (null); when more, they are taken as weights.
    public static T GetRandomPoint<T>(T[] points, ThreadRandom random) where T : ListPoint
    {
        // Null, empty, or all entries null or at most 0 gives null before any roll is made.
        if (points == null || points.Length == 0) return null;
        int total = 0;
        foreach (var p in points)
            if (p != null && p.probability > 0) total += p.probability;
        if (total <= 0) return null;

        // The roll spans at least 100, so percents adding up to less than 100 leave a gap above
        // their sum that returns null.
        int roll = random != null ? random.Int(1, Mathf.Max(100, total)) : RandomHelper.Int(1, Mathf.Max(100, total));
        int sum = 0;
        foreach (var p in points)
        {
            if (p == null || p.probability <= 0) continue;
            sum += p.probability;
            // Percents are stacked in array order. With 30 and 50, rolls up to 30 pick the first,
            // 31 to 80 pick the second, and higher rolls pick none.
            if (roll <= sum) return p;
        }
        return null;
    }

    public static GameObject GetRandomObject(GameObjectListPosition[] items, ThreadRandom random)
    {
        var point = GetRandomPoint(items, random);
        return point != null ? point.item : null;
    }

    public static ItemData GetRandomItem(LootListItem[] items, ThreadRandom random)
    {
        var point = GetRandomPoint(items, random);
        return point != null ? point.item : null;
    }

    // Sets the percents to add up to 100 keeping their proportions (equal parts when all are 0)
    public static void AdjustItems(params ListPoint[] items)
    {
        var list = NotNull(items, -1);
        if (list.Count == 0) return;
        Distribute(list, 100);
    }

    // Keeps the percent of items[fixedIndex] and shares the rest of 100 among the others by their proportions
    public static void AdjustItemsExcept(ListPoint[] items, int fixedIndex)
    {
        if (items == null || fixedIndex < 0 || fixedIndex >= items.Length || items[fixedIndex] == null)
        {
            AdjustItems(items);
            return;
        }
        var fixedItem = items[fixedIndex];
        // Clamped so that 100 minus it is never negative.
        fixedItem.probability = Mathf.Clamp(fixedItem.probability, 0, 100);
        var others = NotNull(items, fixedIndex);
        if (others.Count == 0)
        {
            fixedItem.probability = 100;
            return;
        }
        Distribute(others, 100 - fixedItem.probability);
    }

    // Shares amountChests among the chest kinds by their percents (largest remainders get the rounding);
    // each gets its percent in procents and its number in amount
    public static void GetChestDataOfPercents(List<ZoneChestData> chests, int amountChests)
    {
        if (chests == null || chests.Count == 0) return;
        int total = 0;
        foreach (var c in chests) total += Mathf.Max(0, c.probability);

        var remainders = new float[chests.Count];
        int given = 0;
        for (int i = 0; i < chests.Count; i++)
        {
            var c = chests[i];
            // When every probability is 0 or below, each kind gets an equal percent.
            c.procents = total > 0 ? Mathf.Max(0, c.probability) * 100f / total : 100f / chests.Count;
            float exact = amountChests * c.procents / 100f;
            c.amount = Mathf.FloorToInt(exact);
            remainders[i] = exact - c.amount;
            given += c.amount;
        }
        // Each kind loses less than 1 to the floor, so fewer extras are needed than there are
        // kinds. Ties go to the lower index.
        while (given < amountChests)
        {
            int best = 0;
            for (int i = 1; i < remainders.Length; i++)
                if (remainders[i] > remainders[best]) best = i;
            chests[best].amount++;
            // A kind that has taken its extra is pushed below every real remainder, so it gets at
            // most one extra.
            remainders[best] = -1f;
            given++;
        }
    }

    /// <summary>
    /// skipIndex -1 keeps every non-null item.
    /// </summary>
    static List<ListPoint> NotNull(ListPoint[] items, int skipIndex)
    {
        var list = new List<ListPoint>();
        if (items == null) return list;
        for (int i = 0; i < items.Length; i++)
            if (i != skipIndex && items[i] != null) list.Add(items[i]);
        return list;
    }

    // Sets the points' percents to add up to sum, in proportion to their current values
    static void Distribute(List<ListPoint> points, int sum)
    {
        int current = 0;
        foreach (var p in points) current += Mathf.Max(0, p.probability);

        int given = 0;
        var remainders = new float[points.Count];
        for (int i = 0; i < points.Count; i++)
        {
            // With probabilities 1 and 2 and a sum of 100, the exact shares are 33.33 and 66.67.
            // They floor to 33 and 66, and the missing 1 goes to the larger remainder, giving 33
            // and 67.
            float exact = current > 0 ? Mathf.Max(0, points[i].probability) * (float)sum / current : (float)sum / points.Count;
            points[i].probability = Mathf.FloorToInt(exact);
            remainders[i] = exact - points[i].probability;
            given += points[i].probability;
        }
        while (given < sum)
        {
            int best = 0;
            for (int i = 1; i < remainders.Length; i++)
                if (remainders[i] > remainders[best]) best = i;
            points[best].probability++;
            remainders[best] = -1f;
            given++;
        }
    }
}
