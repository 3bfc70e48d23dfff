using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stats of an enemy (from its EnemyStats); sight may be widened by a spawner or while the enemy hides.
/// </summary>
public class EnemyStatsManager : UnitStatsManager
{
    public float sightIncrWhenHidden;
    public float sightOverrideFromSpawner;

    public EnemyStatsManager(EnemyStats baseStats, List<DamageResist> baseDamageResists) : base(baseStats, baseDamageResists)
    {
    }

    public float SightModified
    {
        get
        {
            return ClampSight(Mathf.Max(sight.Value, sightOverrideFromSpawner) + sightIncrWhenHidden);
        }
    }

    public void RestoreHealth()
    {
        PushHealthToLimit();
    }
}
