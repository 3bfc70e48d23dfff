/*
 * Serializable records of a saved zone: its name and generation seed, per-room state and pickable
 * items, the player's room and position, and the activated quests.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ZoneSaveData
{
    public string zoneName;
    public int seed;
    public bool seedIsSaved;
    public bool isShowAllMap;

    public RoomSaveData[] rooms;
    public PlayerSaveData playerData;

    public List<string> questsActivated;    
}

[System.Serializable]
public class RoomSaveData
{
    public int number;
    public bool isVisited, isLiveMonsters, isActivateDisposableStorage;
    public int[] chestsOpened;

    public PickableItemData[] pickableItems;

    public bool miniQuestActivated;
}

[System.Serializable]
public class PlayerSaveData
{
    /// <summary>
    /// A new save starts with the player in room number 1.
    /// </summary>
    public int RoomNumber = 1;
    public Vector3 playerLocalPosition;
}

[System.Serializable]
public class PickableItemData
{
    public enum TypeItem
    {
        Money,
        Item,
        Blueprint,
        Intelligence
    };

    public TypeItem typeItem;
    public int amount;
    public string itemId;
    public Vector3 itemLocalPosition;
}
