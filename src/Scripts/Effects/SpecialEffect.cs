using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// A special effect put on a unit (EffectsManager.SetEffect). It begins on the unit, lasts duration seconds counted
/// on GlobalTime.onUpdate (0 - it acts once and stops at the next frame), or as long as the global effect it is part
/// of, then stops and calls OnEffectStop. type says what it does while it lasts: stun and freeze hold the unit
/// (Unit.isFrozen), invisibility and invulnerability protect the player, bleeding takes value health every second,
/// OpenMap shows the whole map, SafeRoomTeleport takes the player to a visited room without monsters.
/// ModifyStat, Push and the global effects derive from it.
/// </summary>
[Serializable]
public class SpecialEffect : ISpecialEffect, IDurationEffect
{
    public SpecialEffectType type;
    public EffectVisualType visualType = EffectVisualType.None;
    public EffectAnimType effectAnimType = EffectAnimType.InitAndLoop;
    [Tooltip("Длительность, сек (0 - мгновенный эффект)")]
    public float duration;
    [Tooltip("Величина эффекта (для кровотечения - урон в секунду)")]
    public float value;
    public bool canBeCancelled = true;

    [NonSerialized] protected Unit target;
    [NonSerialized] protected bool isActive;
    [NonSerialized] protected bool isPartOfGlobal;
    [NonSerialized] protected float elapsed;
    [NonSerialized] protected SimpleEffectContainer container;
    [NonSerialized] private bool pending;
    [NonSerialized] private int periodsDone;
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

    public virtual void Begin(Unit unit, bool isPartOfGlobal = false)
    {
        target = unit;
        this.isPartOfGlobal = isPartOfGlobal;
        isActive = true;
        elapsed = 0;
        periodsDone = 0;
        pending = false;
        damped = false;
        if (container == null)
        {
            container = new SimpleEffectContainer();
        }
        container.value = 0;
        container.isDamped = false;

        GlobalTime.onUpdate -= Tick;
        GlobalTime.onUpdate += Tick;

        OnBegin();
    }

    /// <summary>
    /// Once a frame, after the unit's EffectsManager has read the stat change of this frame.
    /// </summary>
    public virtual void Tick()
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
        if (pending)
        {
            // the stat change is not taken by the unit yet (its EffectsManager is paused or runs later)
            return;
        }
        container.value = 0;
        container.isDamped = false;

        elapsed += Time.deltaTime;
        OnTick();
        if (!isActive || pending)
        {
            return;
        }
        if (!isPartOfGlobal && elapsed >= duration)
        {
            Stop();
        }
    }

    public virtual void Stop()
    {
        if (!isActive)
        {
            return;
        }
        isActive = false;
        pending = false;
        if (container != null)
        {
            container.value = 0;
        }
        GlobalTime.onUpdate -= Tick;
        OnEnd();
        onEffectStop?.Invoke(this);
    }

    public bool IsActive()
    {
        return isActive;
    }

    public virtual GlobalEffectName GetGlobalEffectName()
    {
        return GlobalEffectName.Common;
    }

    public virtual EffectVisualType GetEffectVisualType()
    {
        return visualType;
    }

    public EffectAnimType GetEffectAnimType()
    {
        return effectAnimType;
    }

    public virtual SimpleEffectContainer GetSimpleEffectContainer()
    {
        if (!isActive || container == null)
        {
            return null;
        }
        // the EffectsManager applies the value right after this call
        pending = false;
        return container;
    }

    public bool CanBeCancelled()
    {
        return canBeCancelled;
    }

    /// <summary>
    /// Asks the unit to change the stat by value on the next EffectsManager update: once (OnBegin) or as the stat's
    /// modifier held while the value stays (any other activation type).
    /// </summary>
    protected void SetStatChange(UnitStat stat, float value, EffectActivationType activationType)
    {
        container.stat = stat;
        container.value = value;
        container.activationType = activationType;
        container.isDamped = false;
        pending = activationType == EffectActivationType.OnBegin && value != 0;
    }

    protected virtual void OnBegin()
    {
        UnitPlayer player = target as UnitPlayer;
        switch (type)
        {
            case SpecialEffectType.Stun:
            case SpecialEffectType.Freeze:
                target.isFrozen = true;
                break;
            case SpecialEffectType.Invisibility:
                if (player != null) player.isInvisible = true;
                break;
            case SpecialEffectType.Invulnerability:
                if (player != null) player.SetInvulnerability(true);
                break;
            case SpecialEffectType.Bleeding:
                periodsDone = 1;
                SetStatChange(UnitStat.Health, -Mathf.Abs(value), EffectActivationType.OnBegin);
                break;
            case SpecialEffectType.OpenMap:
                if (MiniMap.Instance != null) MiniMap.Instance.ShowAll(true);
                break;
            case SpecialEffectType.SafeRoomTeleport:
                if (player != null) TeleportToSafeRoom();
                break;
        }
    }

    protected virtual void OnTick()
    {
        if (type == SpecialEffectType.Bleeding && elapsed >= periodsDone && (isPartOfGlobal || periodsDone < Mathf.FloorToInt(duration)))
        {
            periodsDone++;
            SetStatChange(UnitStat.Health, -Mathf.Abs(value), EffectActivationType.OnBegin);
        }
    }

    protected virtual void OnEnd()
    {
        UnitPlayer player = target as UnitPlayer;
        switch (type)
        {
            case SpecialEffectType.Stun:
            case SpecialEffectType.Freeze:
                if (target != null && !IsHeldByAnotherEffect()) target.isFrozen = false;
                break;
            case SpecialEffectType.Invisibility:
                if (player != null) player.isInvisible = false;
                break;
            case SpecialEffectType.Invulnerability:
                if (player != null) player.SetInvulnerability(false);
                break;
        }
    }

    // another stun or freeze still holds the unit
    private bool IsHeldByAnotherEffect()
    {
        EffectsManager manager = target.GetEffectManager();
        if (manager == null)
        {
            return false;
        }
        return manager.GetAllEffects().Any(x => x != this && x.IsActive() && x is SpecialEffect s &&
            (s.type == SpecialEffectType.Stun || s.type == SpecialEffectType.Freeze));
    }

    // as the item check (EffectsManager.CheckEffect): a visited room without live monsters other than this one
    private void TeleportToSafeRoom()
    {
        ZoneManager zoneManager = ZoneManager.Instance;
        if (zoneManager == null || zoneManager.roomCatalog == null)
        {
            return;
        }
        Room[] rooms = zoneManager.roomCatalog
            .Where(x => x != null && x.IsVisited && !x.IsLiveMonsters && !zoneManager.actualLocation.IsSame(x)).ToArray();
        if (rooms.Length == 0)
        {
            return;
        }
        zoneManager.JumpToRoom(rooms[UnityEngine.Random.Range(0, rooms.Length)]);
    }
}
