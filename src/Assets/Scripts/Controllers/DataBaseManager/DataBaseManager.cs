/*
 * Keeps a name-to-ItemData lookup built from every ItemData asset under Resources/Data. The first
 * Init builds it; later calls reset each asset through Restart instead of rebuilding. GetItem and
 * IsKeyContains need Init to have run first, since the dictionary is created there.
 */
using System.Collections.Generic;
using UnityEngine;

static public class DataBaseManager
{
    static Dictionary<string, ItemData> itemDataBase;
    static bool isInit;

    static public void Init()
    {
        if (isInit)
        {
            Restart();
            return;
        }
        AddInitialDB();
        isInit = true;
    }

    static void AddInitialDB()
    {
        itemDataBase = new Dictionary<string, ItemData>();
        foreach (var cur in Resources.LoadAll("Data", typeof(ItemData)))
        {
            // Keys are asset names; Dictionary.Add throws if two assets share a name.
            itemDataBase.Add(cur.name, cur as ItemData);
        }
    }

    static public ItemData GetItem(string itemName)
    {
        if (!itemDataBase.ContainsKey(itemName))
        {
            Debug.LogError("Предмета " + itemName + " не существует. Возможно ошибка в имени.");
            // Unknown names log an error and return null rather than throwing.
            return null;
        }
        return itemDataBase[itemName];
    }

    static public void Restart()
    {
        foreach (var cur in Resources.LoadAll("Data", typeof(ItemData)))
        {
            (cur as ItemData).Reset();
        }
    }

    static public bool IsKeyContains(string key)
    {
        // Returns false before the lookup, because ContainsKey throws on a null key.
        if (key == null || key == string.Empty)
        {
            return false;
        }

        return itemDataBase.ContainsKey(key);
    }
}
