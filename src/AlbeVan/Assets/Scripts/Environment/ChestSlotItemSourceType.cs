using System;

/// <summary>
/// Where a chest, altar or shop slot takes its item from.
/// </summary>
[Serializable]
public enum ChestSlotItemSourceType
{
    /// <summary>The zone's item lists (ZoneConfig.zoneItems / the zone's shop items).</summary>
    Zone,
    /// <summary>The special items and lists of the chest, altar or shop itself.</summary>
    SpecialList,

    // Names the shop and the altars use for the zone's lists
    LevelList = Zone,
    ZoneList = Zone
}
