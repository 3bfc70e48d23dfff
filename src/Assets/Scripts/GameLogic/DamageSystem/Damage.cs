using System;
using UnityEngine;

/// <summary>
/// Damage dealt to a unit: a special effect that the unit's EffectsManager resolves into
/// UnitStatsManager.ResolveGetDamage(type, method, container.value).
/// value is positive here (the amount); the container carries it as a negative stat change on the frames
/// it applies: once for an instant hit (duration &lt; 1), once a second for duration seconds when periodic,
/// once at the start of a lasting (not periodic) effect that then stays active for duration seconds.
/// </summary>
[Serializable]
public class Damage : ISpecialEffect, IDurationEffect
{
    [Tooltip("Тип урона")]
    public DamageType type = DamageType.Physical;
    [Tooltip("Способ нанесения урона")]
    public DamageMethod method = DamageMethod.Melee;
    [Tooltip("Расы, на которых действует урон (AnyRace - на всех)")]
    public EnemyRace race = EnemyRace.AnyRace;
    [Tooltip("Величина урона (положительная)")]
    public float value;
    [Tooltip("Длительность действия, сек (меньше 1 - мгновенный урон)")]
    public float duration;
    [Tooltip("Наносить урон каждую секунду в течение длительности")]
    public bool isPeriodic;
    public EffectAnimType effectAnimType;

    [NonSerialized] private SimpleEffectContainer container;
    [NonSerialized] private Unit target;
    [NonSerialized] private bool isActive;
    [NonSerialized] private bool pending;
    [NonSerialized] private float elapsed;
    [NonSerialized] private int ticksDone;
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

    public float durationTime => duration;

    public bool IsInstant => duration < 1f;

    /// <summary>
    /// Prepares the runtime state of a new damage (its stat container).
    /// </summary>
    public void Initialize()
    {
        container = new SimpleEffectContainer
        {
            stat = UnitStat.Health,
            value = 0,
            activationType = EffectActivationType.OnBegin
        };
        isActive = false;
        pending = false;
        elapsed = 0;
        ticksDone = 0;
        damped = false;
    }

    /// <summary>
    /// A copy with the same parameters and a fresh runtime state (each hit unit gets its own).
    /// </summary>
    public Damage Clone()
    {
        var copy = (Damage)MemberwiseClone();
        copy.onEffectStop = null;
        copy.target = null;
        copy.Initialize();
        copy.damped = damped;
        return copy;
    }

    public void Begin(Unit unit, bool isPartOfGlobal = false)
    {
        if (container == null) Initialize();
        target = unit;
        isActive = true;
        elapsed = 0;
        ticksDone = 1;
        SetPendingValue();
        GlobalTime.onUpdate -= Tick;
        GlobalTime.onUpdate += Tick;
    }

    /// <summary>
    /// Once a frame (after the EffectsManager has read the container): clears the value already applied,
    /// queues the next periodic portion, stops when the damage is over.
    /// </summary>
    public void Tick()
    {
        if (!isActive) return;

        if (target == null)
        {
            Stop();
            return;
        }

        if (pending)
        {
            // not resolved yet by the unit's EffectsManager
            return;
        }

        container.value = 0;
        container.isDamped = false;

        if (IsInstant)
        {
            Stop();
            return;
        }

        elapsed += Time.deltaTime;

        if (isPeriodic && elapsed >= ticksDone && ticksDone < Mathf.FloorToInt(duration))
        {
            ticksDone++;
            SetPendingValue();
            return;
        }

        if (elapsed >= duration)
        {
            Stop();
        }
    }

    public void Stop()
    {
        if (!isActive) return;
        isActive = false;
        pending = false;
        if (container != null) container.value = 0;
        GlobalTime.onUpdate -= Tick;
        onEffectStop?.Invoke(this);
    }

    public bool IsActive()
    {
        return isActive;
    }

    public GlobalEffectName GetGlobalEffectName()
    {
        return GlobalEffectName.Common;
    }

    public EffectVisualType GetEffectVisualType()
    {
        if (type == DamageType.None) return EffectVisualType.None;
        return DamageToEffectHelper.GetEffectType(type);
    }

    public EffectAnimType GetEffectAnimType()
    {
        return effectAnimType;
    }

    public SimpleEffectContainer GetSimpleEffectContainer()
    {
        if (!isActive || container == null) return null;
        // the EffectsManager reads the value right after this call: the pending portion is applied now
        pending = false;
        return container;
    }

    public bool CanBeCancelled()
    {
        return true;
    }

    private void SetPendingValue()
    {
        // a shield that took its part of the hit (Shield.ResolveDamage) has already lowered value
        container.value = -Mathf.Abs(value);
        container.isDamped = false;
        pending = container.value != 0;
    }
}
