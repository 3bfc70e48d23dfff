/*
 * Wraps one stat of a UnitStatsManager so callers can read its clamped, unclamped or base value
 * and subscribe to changes; the manager holds the data.
 */
using System;
using UnityEngine;

public class UnitStatContainer
{
    private UnitStatsManager statManager;
    private UnitStat statType;

    public UnitStat StatType
    {
        get { return statType; }
    }

    public float Value
    {
        get { return statManager.GetStatTotalValue(statType, false); }
    }

    public float ValueUnclamped
    {
        get { return statManager.GetStatTotalValue(statType, true); }
    }

    public float ValueUnmodified
    {
        get { return statManager.GetStatMainValue(statType); }
    }

    public event Action<float> OnChange;

    public UnitStatContainer(UnitStatsManager manager, UnitStat type)
    {
        statManager = manager;
        statType = type;
    }

    /// <summary>
    /// Sends the current clamped Value to subscribers; OnChange is raised only from here.
    /// </summary>
    public void Refresh()
    {
        if (OnChange != null) OnChange.Invoke(Value);
    }
}
