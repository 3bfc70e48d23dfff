/*
 * Serializable records for one space-map sector and its contents: mission points, the ship's
 * placement, chests with their items, and asteroids. SpaceMapData looks sectors up by type.
 */
using System;
using UnityEngine;

[Serializable]
public class SpaceMapSectorData
{
    public SpaceMapSector type;
    public MissionPointData[] missions;
    /// <summary>
    /// ship starts as a new SpaceShipData at the origin with zero rotation unless it is set.
    /// </summary>
    public SpaceShipData ship = new SpaceShipData();
    public SpaceMapChestData[] chests;
    public AsteroidData[] asteroids;
    public bool rebuildFlag;
    public int MissionsCount => missions.Length;
}

[Serializable]
public class MissionPointData
{
    public int prefabIndex;
    public Vector2 localPos;
    public ZoneConfigResource conf;
    public float lootMultiplier;
}

[Serializable]
public class SpaceMapChestData
{
    public RarityType type;
    public int index;
    public bool isOpened;
    public ChestItemData[] items;
    public Vector2 localPos;
}

[Serializable]
public class ChestItemData
{
    /// <summary>
    /// Items are kept by string id, and slotIdx records which chest slot holds each one.
    /// </summary>
    public string id;
    public int amount;
    public int slotIdx;

    public ChestItemData(string itemId, int amount, int slotIdx)
    {
        id = itemId;
        this.amount = amount;
        this.slotIdx = slotIdx;
    }
}

[Serializable]
public class AsteroidData
{
    public Vector2 localPos;
    public int index;
}

[Serializable]
public class SpaceShipData
{
    public Vector2 localPosition = Vector2.zero;
    public float localEulerZ;
}
