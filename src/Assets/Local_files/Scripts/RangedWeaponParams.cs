/*
 * Describes a whole ranged weapon: its attacks, magazine and reload settings, and display data.
 * Attacks are looked up by AttackType through a dictionary built from the list on first use.
 * Initialize passes the owner's stats to this object and to every attack, which turns magazine
 * size and reload time into stat-adjusted values. GetParamsCopy clones the attacks for a separate
 * weapon instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RangedWeaponParams : WeaponParams
{
    [Tooltip("Показывать патроны в UI")] public bool showAmmoGui = true;
    public List<RangedWeaponAttackParams> attackParams = new List<RangedWeaponAttackParams>();
    [Tooltip("Размер магазина, шт.")] public int magazineSize = 0;
    [Tooltip("Скорость перезарядки, сек.")] [SerializeField] public float reloadTime = 0;
    [Tooltip("Звуки перезарядки")] public AudioClip[] reloadSounds;
    [Tooltip("Занимаемые руки")] public GunHandsType handsType;
    [Tooltip("Тип перезарядки")] public ReloadType reloadType;
    [Tooltip("Автоматическая перезарядка. Вкл -перезарядка запускается при пустом магазине, даже если игрок продолжает стрелять. Выкл - перезарядка запускается при пустом магазине только когда игрок прекратил стрелять")]
    public bool autoReload;

    [Tooltip("Наличие фонарика")] public bool flashlightActive;

    [Tooltip("Иконка для UI")] public Sprite uiIco;
    

    private UnitStatsManager playerStats;
    /// <summary>
    /// Cache of attackParams keyed by type, filled on the first read of Attacks.
    /// </summary>
    private Dictionary<AttackType, RangedWeaponAttackParams> attacks;

    public bool HasAttack(AttackType attack) => Attacks.ContainsKey(attack);
    /// <summary>
    /// The bonus shortens reload time, with a floor of zero: a 2 s base with a 0.5 bonus gives 1.5
    /// s, and with a 3 bonus gives 0.
    /// </summary>
    public float ReloadTime => HasStats ? Mathf.Max(0, reloadTime - playerStats.rangedReloadSpeedBonus.Value) : reloadTime;
    /// <summary>
    /// The bonus is truncated toward zero: 8 + (int)1.9 = 9.
    /// </summary>
    public int MagazineSize => HasStats ? magazineSize + (int)playerStats.rangedMagazineBonus.Value : magazineSize;
    public RangedWeaponAttackParams PrimaryAttack => Attacks[AttackType.Primary];
    private bool HasStats => playerStats != null;

    public Dictionary<AttackType, RangedWeaponAttackParams> Attacks
    {
        get
        {
            // Built only once, so later changes to attackParams are not seen. Two attacks with the
            // same type make Dictionary.Add throw.
            if (attacks == null)
            {
                attacks = new Dictionary<AttackType, RangedWeaponAttackParams>(attackParams.Capacity);
                foreach (var attack in attackParams)
                {
                    attacks.Add(attack.attackType, attack);
                }
            }
            return attacks;
        }
    }

    public void Initialize(UnitStatsManager playerStats)
    {
        this.playerStats = playerStats;
        foreach (var attack in attackParams)
        {
            attack.playerStats = playerStats;
        }
    }

    /// <summary>
    /// The copy has no stats and an empty cache, so its bonus-aware values apply only after
    /// Initialize is called on it.
    /// </summary>
    public RangedWeaponParams GetParamsCopy()
    {
        var newA = new List<RangedWeaponAttackParams>(attackParams.Capacity);
        foreach (var a in attackParams)
        {
            newA.Add(a.GetCopy());
        }

        var copy = new RangedWeaponParams
        {
            attackParams = newA,
            reloadType = reloadType,
            handsType = handsType,
            magazineSize = magazineSize,
            flashlightActive = flashlightActive,
            autoReload = autoReload,
            reloadTime = reloadTime,
            reloadSounds = reloadSounds,
            uiIco = uiIco,
            showAmmoGui = showAmmoGui,
        };
        return copy;
    }

    public float GetParamValueByType(WeaponStatType type, AttackType attack = AttackType.Primary)
    {
        RangedWeaponAttackParams param = null;
        // Searches the list directly, not Attacks, and returns raw values without any stat bonus.
        // An attack type that is not found gives 0.
        foreach (var a in attackParams)
        {
            if (a.attackType == attack)
            {
                param = a;
                break;
            }
        }
            
        
        if (param == null)
            return 0;

        switch (type)
        {
            case WeaponStatType.Damage:
                return param.GetAllDamageValue();
            case WeaponStatType.Accuracy:
                // The Accuracy stat reports the raw dispersion angle.
                return param.dispersionAngle;
            case WeaponStatType.ProjectileAmount:
                return param.projectileAmount;
            case WeaponStatType.ProjectileSpeed:
                return param.projectileSpeed;
            case WeaponStatType.RateOfFire:
                return param.atkSpeed;
            case WeaponStatType.ShotRange:
                return param.shotRange;
            case WeaponStatType.MagazineSize:
                return magazineSize;
            case WeaponStatType.ReloadTime:
                return reloadTime;
            default:
                return 0f;
        }
    }
}
