/*
 * Extends unit stats with sight adjustments. SightModified takes the larger of sight and the
 * spawner override, adds the hidden bonus, then clamps; for example max(5, 7) + 2 = 9 before
 * clamping.
 */
using UnityEngine;

public class PetStatsManager : UnitStatsManager
{
    public float sightIncrWhenHidden;
    public float sightOverrideFromSpawner;


    public PetStatsManager(PetStats baseStats, System.Collections.Generic.List<DamageResist> baseDamageResists) : base(baseStats, baseDamageResists)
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
