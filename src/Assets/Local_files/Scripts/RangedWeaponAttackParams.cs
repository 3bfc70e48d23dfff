/*
 * Holds the settings of one ranged attack as edited in the inspector, and adds bonus-adjusted
 * values on top of them. The raw fields are never changed. AtkBonus, AccuracyBonus, DamageBonus,
 * AtkSpeed and ShotRange add the owner's stat values only once playerStats has been set, and
 * otherwise return zero or the raw value. GetCopy builds a separate attack with cloned damage and
 * effect lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RangedWeaponAttackParams
{
    /// <summary>
    /// Not serialized and not set by GetCopy, so a new or copied attack has no bonuses until
    /// RangedWeaponParams.Initialize assigns it.
    /// </summary>
    [NonSerialized] public UnitStatsManager playerStats;
    public AttackType attackType;
    [Header("Настройки урона")] public List<Damage> allDamage = new List<Damage>();
    [Space(5), Header("Специальные эффекты")] public List<EffectContainer> specialEffects = new List<EffectContainer>();
    [Space(5), Header("Прочие настройки"), Tooltip("Тип снаряда (для GUI)")] public RangedWeaponProjectileType bulletType;
    [Tooltip("Скорость снаряда, тайлов / сек")] public float projectileSpeed = 0;
    [Tooltip("Количество снарядов в одном выстреле. шт.")] public int projectileAmount = 1;
    [Tooltip("Дальность стрельбы, тайлов")] [SerializeField] public float shotRange = 0;
    [Tooltip("Скорость стрельбы, встл / сек.")] [SerializeField] public float atkSpeed = 0f;
    [Tooltip("Угол разброса снарядов при выстреле, +-град.")] public float dispersionAngle = 0;

    [Tooltip("Тип траектории пули")] public BulletTrajectoryType bulletTrajectory = BulletTrajectoryType.Straightforward;
    [Tooltip("Время накачки перед выстрелом")] [SerializeField] public float preloadTime = 0;
    [Tooltip("Префаб пули")] public GameObject bulletPrefab;
    [Tooltip("Префаб VFX выстрела")] public GameObject gunFirePrefab;
    [Tooltip("Не поворачивать VFX выстрела")] public bool dontRotateGunFire = false;
    [Tooltip("Префаб стреляной гильзы")] public GameObject shellPrefab;
    [Tooltip("Звуки выстрела")] public AudioClip[] shootSounds;
    [Tooltip("Звук холостого спуска")] public AudioClip emptySound;
    [Tooltip("Стрельба в режиме снайперского прицеливания")] public bool sniperAimingMode;


    /// <summary>
    /// Damage entries and special effects are cloned one by one. Prefabs and sound arrays stay
    /// shared with the source.
    /// </summary>
    public RangedWeaponAttackParams GetCopy()
    {
        var newD = new List<Damage>();
        foreach (var d in allDamage)
        {
            newD.Add(d.Clone());
        }

        var newS = new List<EffectContainer>();
        foreach (var s in specialEffects)
        {
            newS.Add(s.GetCopy());
        }

        var copy = new RangedWeaponAttackParams
        {
            attackType = attackType,
            allDamage = newD,
            specialEffects = newS,
            projectileSpeed = projectileSpeed,
            projectileAmount = projectileAmount,
            dispersionAngle = dispersionAngle,
            atkSpeed = atkSpeed,
            bulletType = bulletType,
            bulletTrajectory = bulletTrajectory,
            bulletPrefab = bulletPrefab,
            gunFirePrefab = gunFirePrefab,
            dontRotateGunFire = dontRotateGunFire,
            shellPrefab = shellPrefab,
            shootSounds = shootSounds,
            emptySound = emptySound,
            shotRange = shotRange,
            preloadTime = preloadTime,
            sniperAimingMode = sniperAimingMode
        };
        return copy;
    }

    /// <summary>
    /// Adds up raw damage values only, without multipliers or stat bonuses. For example, 10
    /// physical plus 5 fire gives 15, and a null or empty list gives 0.
    /// </summary>
    public float GetAllDamageValue()
    {
        if (allDamage == null || allDamage.Count < 1)
            return 0;

        float result = 0;
        foreach (var d in allDamage)
        {
            result += d.value;
        }

        return result;
    }

    /// <summary>
    /// Bonuses are read from the stats manager on every access, so they follow stat changes without
    /// calling Initialize again.
    /// </summary>
    public float AtkBonus => HasStats ? playerStats.rangedAtkDamageBonus.Value : 0f;
    public float AccuracyBonus => HasStats ? playerStats.rangedAccuracyBonus.Value : 0f;

    /// <summary>
    /// Damage types that have no case here get no bonus.
    /// </summary>
    public float DamageBonus(DamageType t)
    {
        if (!HasStats)
            return 0f;

        switch (t)
        {
            case DamageType.Acid:
                return playerStats.acidDamageBonus.Value;
            case DamageType.Fire:
                return playerStats.fireDamageBonus.Value;
            case DamageType.Physical:
                return playerStats.physicalDamageBonus.Value;
            case DamageType.Electrical:
                return playerStats.electricalDamageBonus.Value;
            case DamageType.Poison:
                return playerStats.poisonDamageBonus.Value;
            case DamageType.Mental:
                return playerStats.mentalDamageBonus.Value;
            case DamageType.Ice:
                return playerStats.iceDamageBonus.Value;
            default:
                return 0f;
        }
    }

    /// <summary>
    /// Shots per second, which RangedWeapon turns into a 1/AtkSpeed interval. A base of 2 with a
    /// bonus of 0.5 gives 0.4 s between shots.
    /// </summary>
    public float AtkSpeed => HasStats ? atkSpeed + playerStats.rangedAtkSpeedBonus.Value : atkSpeed;
    public float ShotRange => HasStats ? shotRange + playerStats.rangedAtkRangeBonus.Value : shotRange;
    private bool HasStats => playerStats != null;
}
