/*
 * Deterministic random helpers built on System.Random. A static generator seeded through
 * SeedGlobal supplies seeds to instances made with the parameterless constructor. Instances
 * created in the same order after the same seed therefore get the same sequences. The int
 * constructor seeds one instance directly. Each instance draws everything from its own generator:
 * integer ranges with inclusive or exclusive ends, coin and percent rolls, floats, shuffles,
 * rarity picks, GUIDs and points in a circle.
 */
using System;
using Random = System.Random;
using UnityEngine;
using UnityEngine.Profiling;

public class ThreadRandom
{
    private static System.Random globalRandom;
    private static int globalSeed;
    private System.Random localRandom;

    public static void SeedGlobal(int seed)
    {
        globalSeed = seed;
        globalRandom = new Random(seed);
    }

    public ThreadRandom()
    {
        if (globalRandom == null)
        {
            // Using the parameterless constructor before SeedGlobal throws.
            throw new Exception("Need to seed global random first");
        }

        localRandom = new Random(globalRandom.Next());
    }

    public ThreadRandom(int seed)
    {
        localRandom = new Random(seed);
    }

    public int Int(int from, int to)
    {
        // Inclusive upper bound: Int(1, 3) returns 1, 2 or 3. With to equal to int.MaxValue, to +
        // 1 wraps to int.MinValue and Next throws.
        return localRandom.Next(from, to + 1);
    }

    public int Range(int min, int max)
    {
        // Exclusive upper bound, as in System.Random: Range(0, 3) returns 0, 1 or 2.
        return localRandom.Next(min, max);
    }

    public bool Coin()
    {
        return localRandom.Next(0, 2) > 0;
    }

    public bool Dice(int probabilityPercents) // int between 1-100
    {
        // A value of 30 succeeds on rolls 1 to 30, so 30 of the 100 outcomes pass. Zero or less
        // never succeeds, and 100 or more always does.
        return Int(1, 100) <= probabilityPercents;
    }
    
    public bool Dice(float probabilityPercents)
    {
        return Float(0f, 100f) < probabilityPercents;
    }

    public float Float(float min, float max)
    {
        float result = (float)localRandom.NextDouble();
        // Half the time the draw is mirrored to 1 - result, so both min and max can be returned.
        // For example, a draw of 0.25 gives 0.25 or 0.75, which with min 10 and max 20 yields 12.5
        // or 17.5.
        if (Coin())
        {
            result = 1 - result;
        }
        return min + (max - min) * result;
    }

    public static int Seed
    {
        get
        {
            return globalSeed;
        }
    }

    public void ShuffleArray<T>(T[] arr)
    {
        for (int i = arr.Length - 1; i > 0; i--)
        {
            // Fisher-Yates shuffle: each position i swaps with a random index from 0 to i
            // inclusive.
            int from = Int(0, i);
            T swap = arr[i];
            arr[i] = arr[from];
            arr[from] = swap;
        }
    }

    public void ShuffleList<T>(System.Collections.Generic.List<T> lst)
    {
        for (int i = lst.Count - 1; i > 0; i--)
        {
            int from = Int(0, i);
            T swap = lst[i];
            lst[i] = lst[from];
            lst[from] = swap;
        }
    }

    /// <summary>
    /// Walks cumulative percentages. With probabilities 60, 30 and 10, a roll of 75 passes 60,
    /// falls within 90 and picks the second rarity. If the probabilities add up to less than the
    /// roll, Common is returned.
    /// </summary>
    public RarityType GetRandomRarity(RarityProbability[] rars)
    {
        RarityType value = RarityType.Common;
        int rand = Int(1, 100);
        int currentprob = 0;
        for (int i = 0; i < rars.Length; i++)
        {
            currentprob += rars[i].probability;
            if (rand <= currentprob)
            {
                return rars[i].rarity;
            }
        }
        return value;
    }

    public int Between(RangedInt minMaxAmount)
    {
        return Int(minMaxAmount.minValue, minMaxAmount.maxValue);
    }

    /// <summary>
    /// Every group comes from localRandom, so an instance with the same seed produces the same GUID
    /// sequence. The fourth and fifth draws get fixed high bits OR-ed in.
    /// </summary>
    public Guid SeededGuid()
    {
        // Используем псевдослучайный генератор для создания Guid
        return Guid.Parse(string.Format(
            "{0:X4}{1:X4}-{2:X4}-{3:X4}-{4:X4}-{5:X4}{6:X4}{7:X4}",
            localRandom.Next(0, 0xFFFF),
            localRandom.Next(0, 0xFFFF),
            localRandom.Next(0, 0xFFFF),
            (localRandom.Next(0, 0xFFFF) | 0x4000),
            (localRandom.Next(0, 0x3FFF) | 0x8000),
            localRandom.Next(0, 0xFFFF),
            localRandom.Next(0, 0xFFFF),
            localRandom.Next(0, 0xFFFF)
        ));
    }

    public Vector2 insideUnitCircle
    {
        get
        {
            return InsideCircle(0, 0, 1);
        }
    }

    public Vector2 InsideCircle(float xCenter, float yCenter, float radius)
    {
        float angle = Float(0f, 360f) * Mathf.Deg2Rad;
        // The square root spreads points evenly over the disc's area instead of bunching them at
        // the centre; about half of them fall within 0.707 of the radius.
        float distance = radius * Mathf.Sqrt(Float(0f, 1f));
        return new Vector2(xCenter + distance * Mathf.Cos(angle), yCenter + distance * Mathf.Sin(angle));
    }
}
