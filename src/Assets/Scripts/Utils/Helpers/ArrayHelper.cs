using System.Collections.Generic;
using UnityEngine;

public static class ArrayHelper
{
    // A new array with item added at the end (the array may be null)
    public static T[] Add<T>(T[] array, T item)
    {
        if (array == null) return new T[] { item };
        T[] result = new T[array.Length + 1];
        System.Array.Copy(array, result, array.Length);
        result[array.Length] = item;
        return result;
    }

    // Whether item is among array[0..lastIndex] (lastIndex -1: none filled yet)
    public static bool Contains<T>(T[] array, T item, int lastIndex)
    {
        if (array == null) return false;
        int last = Mathf.Min(lastIndex, array.Length - 1);
        var comparer = EqualityComparer<T>.Default;
        for (int i = 0; i <= last; i++)
        {
            if (comparer.Equals(array[i], item)) return true;
        }
        return false;
    }

    // Moves every element one place to the left; the first one drops out, the last place keeps its old value
    public static void ShiftLeft<T>(T[] array)
    {
        if (array == null) return;
        for (int i = 0; i < array.Length - 1; i++)
            array[i] = array[i + 1];
    }

    public static int Min(int[] array)
    {
        if (array == null || array.Length == 0) return 0;
        int min = array[0];
        for (int i = 1; i < array.Length; i++)
            if (array[i] < min) min = array[i];
        return min;
    }

    // Shuffles in place (Fisher-Yates) with the given random, or Unity's when none is given
    public static void ShuffleArray<T>(T[] array, ThreadRandom random = null)
    {
        if (array == null) return;
        if (random != null)
        {
            random.ShuffleArray(array);
            return;
        }
        for (int i = array.Length - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T swap = array[i];
            array[i] = array[j];
            array[j] = swap;
        }
    }

    public static void ShuffleList<T>(List<T> list, ThreadRandom random = null)
    {
        if (list == null) return;
        if (random != null)
        {
            random.ShuffleList(list);
            return;
        }
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T swap = list[i];
            list[i] = list[j];
            list[j] = swap;
        }
    }
}

// In-place shuffles of lists and arrays. They take a ThreadRandom (or none: Unity's random), so a call with a random
// argument never binds to System.Linq's Shuffle(), which takes none and returns a new sequence.
public static class ShuffleExtensions
{
    public static void Shuffle<T>(this List<T> list, ThreadRandom random)
    {
        ArrayHelper.ShuffleList(list, random);
    }

    public static void Shuffle<T>(this T[] array, ThreadRandom random)
    {
        ArrayHelper.ShuffleArray(array, random);
    }

    public static void ShuffleList<T>(this List<T> list, ThreadRandom random = null)
    {
        ArrayHelper.ShuffleList(list, random);
    }

    public static void ShuffleArray<T>(this T[] array, ThreadRandom random = null)
    {
        ArrayHelper.ShuffleArray(array, random);
    }
}
