/*
 * Loads every PerkData asset under the Resources "Data" folder into one static dictionary keyed by
 * stat, then answers per-stat multiplier lookups and hands out array copies of all perks. Init
 * must run first, because the dictionary stays null until then.
 */
using System.Collections.Generic;
using UnityEngine;

public class PerksDatabase
{
    private static Dictionary<UnitStat, PerkData> _perksDB;

    public static void Init()
    {
        // Later calls keep the table already built and do not reload assets.
        if (_perksDB != null) return;

        _perksDB = new Dictionary<UnitStat, PerkData>();
        
        FillDB();
    }

    //Numerical multiplayer perk per level.
    public static bool TryGetPerkStatMultiplayer(UnitStat stat, out float multiplayer)
    {
        multiplayer = 0;

        if(!_perksDB.ContainsKey(stat))
        {
            return false;
        }

        multiplayer = _perksDB[stat].multiplayerPerLevel;

        return true;
    }

    public static PerkData[] GetAllPerks()
    {
        // An empty table gives null, not an empty array.
        if (_perksDB.Count < 1)
            return null;

        PerkData[] copy = new PerkData[_perksDB.Count];
        _perksDB.Values.CopyTo(copy, 0);

        return copy;
    }

    private static void FillDB()
    {
        var perks = Resources.LoadAll("Data", typeof(PerkData));

        foreach(PerkData p in perks)
        {
            // The first asset loaded for a stat wins, and any later asset with the same stat is
            // logged and skipped.
            if(_perksDB.ContainsKey(p.stat))
            {
                Debug.LogError($"Perk duplication exists! Perk name - [{p.name}], perk stat - [{p.stat}].");
            }
            else
            {
                _perksDB.Add(p.stat, p);
            }
        }
    }
}
