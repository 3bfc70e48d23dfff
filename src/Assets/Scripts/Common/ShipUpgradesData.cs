/*
 * Stores the upgrade list for one ship zone path, with a deep copy and a lookup of the latest
 * completed upgrade.
 */
using System;
using UnityEngine;

[Serializable]
public class ShipUpgradesData
{
    public string shipZonePath;
    public UpgradeData[] upgrades = new UpgradeData[0];

    public ShipUpgradesData(string shipZonePath)
    {
        this.shipZonePath = shipZonePath;
    }

    public ShipUpgradesData(string shipZonePath, UpgradeData[] upgrades)
    {
        this.shipZonePath = shipZonePath;
        this.upgrades = upgrades;
    }

    public ShipUpgradesData GetCopy()
    {
        // Each UpgradeData is rebuilt field by field, so editing the copy's entries leaves this
        // instance's entries unchanged.
        var result = new ShipUpgradesData(shipZonePath);
        
        result.upgrades = new UpgradeData[upgrades.Length];
        for (int i = 0; i < upgrades.Length; i++)
        {
            var item = upgrades[i];
            result.upgrades[i] = new UpgradeData()
            {
                id = item.id,
                isOpen = item.isOpen,
                isCompleted = item.isCompleted,
            };
        }
        
        return result;
    }

    public UpgradeData GetLastCompletedUpgrade()
    {
        if (upgrades.Length == 0)
            return null;
        
        // Scans from the end, so the completed entry with the highest index wins. The result is
        // null when no entry is completed.
        for (int i = upgrades.Length - 1; i >= 0; i--)
        {
            var item = upgrades[i];
            if (item.isCompleted)
                return item;
        }

        return null;
    }
}
