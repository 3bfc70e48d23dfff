/*
 * Serializable state of the space map: sector records, the selected sector and a base-jump flag.
 * Its lookups find a sector's record by its type.
 */
using System;
using UnityEngine;

[Serializable]
public class SpaceMapData
{
    public SpaceMapSectorData[] sectors;
    public SpaceMapSector lastSelectedSector;
    public bool canJumpToBase;

    public static SpaceMapData GetDefault()
    {
        // Starts with no sector records, so LastSelectedSectorData is null and the missions count
        // is 0 until sectors are added.
        return new SpaceMapData
        {
            sectors = new SpaceMapSectorData[0],
            lastSelectedSector = SpaceMapSector.Obscurity,
            canJumpToBase = false,
        };
    }

    public int LastSelectedSectorMissionsCount
    {
        get
        {
            if (LastSelectedSectorData != null)
            {
                return LastSelectedSectorData.missions.Length;
            }

            return 0;
        }
    }

    public SpaceMapSectorData LastSelectedSectorData => GetSectorData(lastSelectedSector);

    public SpaceMapSectorData GetSectorData(SpaceMapSector name)
    {
        foreach (var item in sectors)
        {
            if (item.type == name)
            {
                return item;
            }
        }

        return null;
    }
}
