using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named lasting condition of a unit (a curse of an altar, a trauma, an effect of the zone's rooms) holding effects
/// made by its factories. Put on a unit it begins them all as its parts (they last as long as it does); the unit's
/// EffectsManager applies their stat changes every frame. It lasts duration seconds (0 - until it is removed:
/// EffectsManager.RemoveGlobalEffect, a cure, a resurrection), then stops them all.
/// The instances in data (zone settings, trauma settings, altars) are templates: GetCopy gives the one to put on a unit.
/// </summary>
[Serializable]
public class GlobalEffectsContainer : ISpecialEffect
{
    public GlobalEffectName name = GlobalEffectName.Common;
    [Tooltip("Длительность, сек (0 - пока не снимут)")]
    public float duration;
    public EffectAnimType effectAnimType = EffectAnimType.LoopOnly;
    public bool canBeCancelled = true;
    public EffectFactory[] effects = new EffectFactory[0];

    [NonSerialized] protected Unit target;
    [NonSerialized] protected bool isActive;
    [NonSerialized] protected float elapsed;
    [NonSerialized] private List<ISpecialEffect> activeEffects;
    [NonSerialized] private Action<ISpecialEffect> onEffectStop;
    [NonSerialized] private bool damped;

    public Action<ISpecialEffect> OnEffectStop
    {
        get { return onEffectStop; }
        set { onEffectStop = value; }
    }

    public bool isDamped
    {
        get { return damped; }
        set { damped = value; }
    }

    /// <summary>
    /// Seconds left of a running limited effect (its whole duration before it begins; 0 or less - no limit).
    /// </summary>
    public float RemainingTime => (isActive && duration > 0) ? Mathf.Max(duration - elapsed, 0.01f) : duration;

    /// <summary>
    /// The effects it holds, made from its factories the first time they are asked for.
    /// </summary>
    public List<ISpecialEffect> GetAllEffects()
    {
        if (activeEffects == null)
        {
            activeEffects = new List<ISpecialEffect>();
            if (effects != null)
            {
                foreach (EffectFactory factory in effects)
                {
                    ISpecialEffect effect = factory != null ? factory.GetEffect() : null;
                    if (effect != null)
                    {
                        activeEffects.Add(effect);
                    }
                }
            }
        }
        return activeEffects;
    }

    /// <summary>
    /// A new effect of the same kind and settings, not begun (a running one passes on the time it has left).
    /// </summary>
    public GlobalEffectsContainer GetCopy()
    {
        return GlobalEffectsFactory.GetGlobalEffect(this);
    }

    public void Begin(Unit unit, bool isPartOfGlobal = false)
    {
        target = unit;
        isActive = true;
        elapsed = 0;
        foreach (ISpecialEffect effect in GetAllEffects())
        {
            effect.Begin(unit, true);
        }
        GlobalTime.onUpdate -= Tick;
        GlobalTime.onUpdate += Tick;
    }

    public void Tick()
    {
        if (!isActive)
        {
            return;
        }
        if (target == null)
        {
            Stop();
            return;
        }
        if (duration <= 0)
        {
            return;
        }
        elapsed += Time.deltaTime;
        if (elapsed >= duration)
        {
            OnTimeOut();
            Stop();
        }
    }

    public void Stop()
    {
        if (!isActive)
        {
            return;
        }
        isActive = false;
        GlobalTime.onUpdate -= Tick;
        if (activeEffects != null)
        {
            foreach (ISpecialEffect effect in activeEffects)
            {
                effect.Stop();
            }
        }
        onEffectStop?.Invoke(this);
    }

    public bool IsActive()
    {
        return isActive;
    }

    public GlobalEffectName GetGlobalEffectName()
    {
        return name;
    }

    public EffectVisualType GetEffectVisualType()
    {
        return EffectVisualType.Global;
    }

    public EffectAnimType GetEffectAnimType()
    {
        return effectAnimType;
    }

    /// <summary>
    /// None of its own: the EffectsManager applies the effects it holds (GetAllEffects) one by one.
    /// </summary>
    public SimpleEffectContainer GetSimpleEffectContainer()
    {
        return null;
    }

    public bool CanBeCancelled()
    {
        return canBeCancelled;
    }

    /// <summary>
    /// What happens to the unit when a limited effect runs out (before its effects stop).
    /// </summary>
    protected virtual void OnTimeOut()
    {
    }
}
