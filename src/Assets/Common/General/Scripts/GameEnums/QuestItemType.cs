/*
 * Serializable kinds of quest item: key, pass key or inventory quest item.
 */
using System;

[Serializable]
public enum QuestItemType
{
    Key, PassKey, InventoryQuest
}
