using System;
using System.Collections.Generic;
using System.Reflection;

// Copy and paste of list entries between item lists (inspector buttons of ZoneItemsList)
public static class ListItemHelper
{
    static readonly List<object> copied = new List<object>();
    static readonly MethodInfo memberwiseClone =
        typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

    // Remembers copies of items[first..last]
    public static void CopyItems<T>(T[] items, int first, int last)
    {
        copied.Clear();
        if (items == null) return;
        for (int i = Math.Max(0, first); i <= last && i < items.Length; i++)
            copied.Add(Clone(items[i]));
    }

    // A new array: items followed by copies of the remembered entries of the same type
    public static T[] AddCopied<T>(T[] items)
    {
        var result = new List<T>(items ?? new T[0]);
        foreach (var c in copied)
        {
            if (c is T t) result.Add(Clone(t));
        }
        return result.ToArray();
    }

    static T Clone<T>(T item)
    {
        if (item == null || item is UnityEngine.Object) return item;
        return (T)memberwiseClone.Invoke(item, null);
    }
}
