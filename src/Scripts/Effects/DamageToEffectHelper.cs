/*
 * Looks up which visual effect to show for a damage type. The static constructor fills the
 * dictionary once, before first use, and GetEffectType only reads it.
 */
using System.Collections.Generic;
using UnityEngine;

public static class DamageToEffectHelper
{
    static Dictionary<DamageType, EffectVisualType> damageToEffectBind;

    /// <summary>
    /// Get effect type by damage type
    /// </summary>
    public static EffectVisualType GetEffectType(DamageType damageType)
    {
        // The indexer throws KeyNotFoundException for a damage type that the constructor did not
        // add, so each new DamageType value needs an entry below.
        return damageToEffectBind[damageType];
    }

    static DamageToEffectHelper()
    {
        damageToEffectBind = new Dictionary<DamageType, EffectVisualType>();
        damageToEffectBind.Add(DamageType.Physical, EffectVisualType.None);
        damageToEffectBind.Add(DamageType.Acid, EffectVisualType.Acid);
        damageToEffectBind.Add(DamageType.Fire, EffectVisualType.Fire);
        damageToEffectBind.Add(DamageType.Poison, EffectVisualType.Poison);
        damageToEffectBind.Add(DamageType.Mental, EffectVisualType.Mental);
        damageToEffectBind.Add(DamageType.Electrical, EffectVisualType.Electrical);
        damageToEffectBind.Add(DamageType.Ice, EffectVisualType.Ice);
        // Physical, Bio, Oxygen and Radiation all share the None visual.
        damageToEffectBind.Add(DamageType.Bio, EffectVisualType.None);
        damageToEffectBind.Add(DamageType.Oxygen, EffectVisualType.None);
        damageToEffectBind.Add(DamageType.Radiation, EffectVisualType.None);
    }
}
