using System;
using UnityEngine;

/// <summary>
/// The parasite trauma: a global effect that, when its time runs out, kills the player it lives in
/// (death by parasite); a cure or a resurrection removes it before (EffectsManager.RemoveGlobalEffect).
/// </summary>
[Serializable]
public class ParasiteEffect : GlobalEffectsContainer
{
    public ParasiteEffect()
    {
        name = GlobalEffectName.Parasite;
    }

    /// <summary>
    /// Whole seconds left before the parasite kills its host (-1 for a parasite without a time limit).
    /// </summary>
    public int GetRemainingTime()
    {
        if (duration <= 0)
        {
            return -1;
        }
        return Mathf.CeilToInt(isActive ? Mathf.Max(duration - elapsed, 0) : duration);
    }

    protected override void OnTimeOut()
    {
        UnitPlayer player = target as UnitPlayer;
        if (player != null)
        {
            if (!player.isDead)
            {
                player.HardDieWithReason(DeathReasons.Parasite);
            }
            return;
        }
        if (target != null && !target.isDead)
        {
            target.Die();
        }
    }
}
