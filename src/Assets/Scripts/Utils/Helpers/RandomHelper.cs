using UnityEngine;

// Unity's random, with the same calls as ThreadRandom
public static class RandomHelper
{
    // from..to, both included
    public static int Int(int from, int to)
    {
        return Random.Range(from, to + 1);
    }

    public static bool Coin()
    {
        return Random.Range(0, 2) > 0;
    }

    // True with the given chance in percents (1-100)
    public static bool Dice(int probabilityPercents)
    {
        return Int(1, 100) <= probabilityPercents;
    }

    public static bool Dice(float probabilityPercents)
    {
        return Random.Range(0f, 100f) < probabilityPercents;
    }

    // A seed for ThreadRandom.SeedGlobal
    public static int GetRandomSeed()
    {
        return Random.Range(int.MinValue, int.MaxValue);
    }
}
