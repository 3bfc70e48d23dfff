/*
 * Holds the inspector-set melee stats of a player weapon and combines them with bonuses from a
 * UnitStatsManager. Initialize must receive the stats manager before AtkBonus, AtkSpeed or
 * AtkRange are read, because they use it directly; DamageBonus returns 0 while it is unset.
 * MeleeWeapon reads allDamage, specialEffects, hitRadius, atkAngle and the derived values when it
 * resolves a swing.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerMeleeParams : WeaponParams
{
	private UnitStatsManager playerStats;
	
    [Header("Настройки урона")] public System.Collections.Generic.List<Damage> allDamage =
        new System.Collections.Generic.List<Damage>();

    [Space(5f)] [Header("Специальные эффекты")]
    public System.Collections.Generic.List<EffectContainer> specialEffects =
        new System.Collections.Generic.List<EffectContainer>();

    [Space(5f)] [Header("Прочие параметры")] [SerializeField] [Tooltip("Атак в секунду")]
    public float atkSpeed;

    [SerializeField] [Tooltip("Минимальная дальность атаки")]
    public float minAtkRange;
    
    [SerializeField][Tooltip("Дальность атаки")]
    public float atkRange;

    [SerializeField] [Tooltip("Радиус поражения")]
    public float hitRadius;
    [Tooltip("Угол атаки")]
    public float atkAngle = 90;
	
    [SerializeField] [Tooltip("Энергетическая стоимость, ед. энергии")]
    public float energyCost;

    [SerializeField] [Tooltip("Изображение")]
    public Sprite weaponImage;

    [SerializeField] [Tooltip("Звуки атаки")]
    public AudioClip[] meleeSounds;

    public void Initialize(UnitStatsManager playerStats)
    {
	    this.playerStats = playerStats;
    }

    public float AtkBonus => playerStats.meleeAtkDamageBonus.Value;

    /// <summary>
    /// Maps a damage type to its matching bonus stat; any type not listed gets 0.
    /// </summary>
    public float DamageBonus(DamageType t)
    {
	    if (playerStats == null) return 0;
	    switch (t)
	    {
		    case DamageType.Acid: return playerStats.acidDamageBonus.Value;
		    case DamageType.Fire: return playerStats.fireDamageBonus.Value;
		    case DamageType.Physical: return playerStats.physicalDamageBonus.Value;
		    case DamageType.Electrical: return playerStats.electricalDamageBonus.Value;
		    case DamageType.Poison: return playerStats.poisonDamageBonus.Value;
		    case DamageType.Mental: return playerStats.mentalDamageBonus.Value;
		    case DamageType.Ice: return playerStats.iceDamageBonus.Value;
		    default: return 0;
	    }
    }

    /// <summary>
    /// Base rate plus bonus with no lower limit; MeleeWeapon waits 1/AtkSpeed seconds between
    /// swings.
    /// </summary>
    public float AtkSpeed => atkSpeed + playerStats.meleeAtkSpeedBonus.Value;

    public float AtkRange => atkRange + playerStats.meleeAtkRangeBonus.Value;
}
