using System;
using UnityEngine;

/// <summary>
/// Items a breakable room object may drop: with probability percent one item of the list is picked by the
/// entries' chances (RoomProperty.GetRandomItems).
/// </summary>
[Serializable]
public class PickableItemGroup
{
    [Range(0, 100)]
    public int probability = 100;
    public LootListItem[] items = new LootListItem[0];
}
