using System;
using UnityEngine;

/// <summary>
/// Changes a stat of the unit: an instant one adds value to the stat once (a heal, a permanent boost); else value is
/// held as the stat's modifier for duration seconds (a buff or debuff), or while its global effect lasts.
/// </summary>
[Serializable]
public class ModifyStat : SpecialEffect
{
    public UnitStat stat = UnitStat.Health;
    [Tooltip("Изменить значение стата один раз (иначе - модификатор на время действия)")]
    public bool isInstant;

    public ModifyStat()
    {
        type = SpecialEffectType.ModifyStat;
    }

    /// <summary>
    /// A heal for health raised, an improvement for any other stat raised, a debuff for a stat lowered
    /// (unless the data names its own visual type).
    /// </summary>
    public override EffectVisualType GetEffectVisualType()
    {
        if (visualType != EffectVisualType.None)
        {
            return visualType;
        }
        if (value < 0)
        {
            return EffectVisualType.Debuff;
        }
        return stat == UnitStat.Health && isInstant ? EffectVisualType.Heal : EffectVisualType.Improvement;
    }

    public override SimpleEffectContainer GetSimpleEffectContainer()
    {
        if (container == null)
        {
            container = new SimpleEffectContainer { stat = stat, activationType = Activation };
        }
        return base.GetSimpleEffectContainer() ?? container;
    }

    private EffectActivationType Activation => isInstant ? EffectActivationType.OnBegin : EffectActivationType.Passive;

    protected override void OnBegin()
    {
        if (isInstant)
        {
            duration = 0;
        }
        SetStatChange(stat, value, Activation);
    }

    protected override void OnTick()
    {
        if (!isInstant)
        {
            SetStatChange(stat, value, Activation);
        }
    }

    protected override void OnEnd()
    {
    }
}
