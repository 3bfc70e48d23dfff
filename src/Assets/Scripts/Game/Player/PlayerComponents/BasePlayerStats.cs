/*
 * Plain serializable data: one float per base stat, in inspector groups, plus a difficulty
 * database reference. Clone gives a separate copy a caller can change without touching this
 * instance. GetValueOfType maps each UnitStat to its field, so callers can read a stat without
 * naming its field.
 */
using System;
using UnityEngine;

/// <summary>
/// Starting stats of a player character (set on the character's prefab); PlayerStatsManager starts from them.
/// </summary>
[Serializable]
public class BasePlayerStats
{
    /// <summary>
    /// The only field that is not a number; Clone copies this reference, so the copy and the
    /// original share one database.
    /// </summary>
    [Tooltip("Бонусы сложности игры")]
    public GameDifficultyDatabase database;

    [Header("Здоровье")]
    public float health = 100;
    public float healthLimit = 100;
    public float healthRegenration;

    [Header("Энергия")]
    public float energy = 100;
    public float energyLimit = 100;
    public float energyRegenration = 1;

    [Header("Рассудок")]
    public float mind = 100;
    public float mindLimit = 100;

    [Header("Броня")]
    public float armor;
    public float armorLimit = 100;

    [Header("Движение")]
    public float movementSpeed = 4;
    public float movementSpeedCoefficient = 1;
    public float slowdownCoefficient = 1;
    public float sight = 10;

    [Header("Атака")]
    public float damageBonus;

    [Header("Перекат")]
    public float dodgeSpeed = 10;
    public float dodgeDistance = 3;
    public float dodgeCooldown = 1;

    [Header("Кислород")]
    public float oxygen = 100;
    public float oxygenLimit = 100;

    /// <summary>
    /// MemberwiseClone is a shallow copy: every float is copied by value, so changing a stat on the
    /// copy leaves this one as it was, but database stays the same object for both.
    /// </summary>
    public BasePlayerStats Clone()
    {
        return (BasePlayerStats)MemberwiseClone();
    }

    /// <summary>
    /// Base value of a stat (0 for the stats that have no base value here).
    /// </summary>
    public float GetValueOfType(UnitStat stat)
    {
        // Any UnitStat not listed here goes to default and returns 0, the same value a listed stat
        // returns when its field is 0.
        switch (stat)
        {
            case UnitStat.Health: return health;
            case UnitStat.HealthLimit: return healthLimit;
            case UnitStat.HealthRegeneration: return healthRegenration;
            case UnitStat.Energy: return energy;
            case UnitStat.EnergyLimit: return energyLimit;
            case UnitStat.EnergyRegeneration: return energyRegenration;
            case UnitStat.Mind: return mind;
            case UnitStat.MindLimit: return mindLimit;
            case UnitStat.Armor: return armor;
            case UnitStat.ArmorLimit: return armorLimit;
            case UnitStat.MovementSpeed: return movementSpeed;
            case UnitStat.MovementSpeedCoefficient: return movementSpeedCoefficient;
            case UnitStat.SlowdownCoefficient: return slowdownCoefficient;
            case UnitStat.Sight: return sight;
            // Melee and ranged damage both read the single damageBonus; with damageBonus 5, either
            // stat returns 5.
            case UnitStat.MeleeAtkDamage:
            case UnitStat.RangedAtkDamage: return damageBonus;
            case UnitStat.DodgeSpeed: return dodgeSpeed;
            case UnitStat.DodgeDistance: return dodgeDistance;
            case UnitStat.DodgeCooldownTime: return dodgeCooldown;
            case UnitStat.Oxygen: return oxygen;
            case UnitStat.OxygenLimit: return oxygenLimit;
            default: return 0;
        }
    }
}
