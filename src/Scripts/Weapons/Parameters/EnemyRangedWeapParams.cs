/*
 * Stores an enemy's ranged attack setup: damage entries, special effects, projectile count, speed,
 * spread, and the prefabs and sounds used when firing. AtkBonus, AtkSpeed and AtkRange add bonuses
 * from the UnitStatsManager passed to Initialize, so that call has to come before any of them is
 * read. AtkSpeed and AtkRange never fall below their minimums, even when bonuses are negative.
 * Both the enemy and the pet ranged weapons read their settings from this class.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EnemyRangedWeapParams
{
    /// <summary>Constants</summary>
	private const float MinAttackSpeed = 0.1f;
	/// <summary>
	/// Lower limits applied to the computed attack speed and attack range.
	/// </summary>
	private const float MinAttackRange = 0.5f;

	/// <summary>External references</summary>
	private UnitStatsManager enemyStats;
    public void Initialize(UnitStatsManager enemyStats)
    {
	    this.enemyStats = enemyStats;
	}

    /// <summary>Attack stats</summary>
    [Header("Настройки урона")]
    public List<Damage> allDamage = new List<Damage>();
    public float AtkBonus => enemyStats.rangedAtkDamageBonus.Value;

    [Space(5f)]
    [Header("Специальные эффекты")]
    public List<EffectContainer> specialEffects = new List<EffectContainer>();

    [Space(5f)]
    [Header("Прочие параметры")]
    [Tooltip("Скорость стрельбы, встрл/сек.")]
    [SerializeField]
    private float atkSpeed;
    public float AtkSpeed
    {
	    get
	    {
		    var calced = atkSpeed + enemyStats.rangedAtkSpeedBonus.Value;
		    // A base of 0.3 with a bonus of -0.5 gives -0.2, which is raised to 0.1.
		    return calced < MinAttackSpeed ? MinAttackSpeed : calced;
	    }
    }

    [Tooltip("Дальность стрельбы, тайлов")]
    [SerializeField]
    public float atkRange;
    public float AtkRange
    {
	    get
	    {
		    var calced = atkRange + enemyStats.rangedAtkRangeBonus.Value;
		    // A base of 1 with a bonus of -0.8 gives 0.2, which is raised to 0.5.
		    return calced < MinAttackRange ? MinAttackRange : calced;
	    }
    }

    [Tooltip("Скорость снаряда")]
    public float projectileSpeed;

    [Tooltip("Кол-во снарядов")]
    public int projectileAmount;

    [Tooltip("Угол поражения, град.")]
    public float shootingAngle;

    /// <summary>
    /// Applied on both sides of the aim angle, so a value of 15 yields a 30 degree total spread.
    /// </summary>
    [Tooltip("Угол разброса при стрельбе, град.")]
    public float dispersionAngle;

    [Tooltip("Минимальное расстояние для стрельбы, юнитов")]
    public float minShootRange;

    /// <summary>Prefabs</summary>
    [Space(10f)]

    [Tooltip("Префаб снаряда")]
    public GameObject bulletPrefab;

    [Tooltip("Префаб пламени от выстрела (если есть)")]
    public GameObject gunFirePrefab;

    [Tooltip("Префаб гильзы (если есть)")]
    public GameObject shellPrefab;

    [Tooltip("Звук выстрела")]
    public AudioClip shootSound;

    [Tooltip("Множественный звук выстрела")]
    public AudioClip[] shootMultisound;

    [Tooltip("Время, которое снаряд живет после попадания в коллайдер игрока, сек (только для медленных снарядов). Нужно выставлять пордка 0.05, если снаряд взрывается далековато от игрока")]
    public float ttlAfterCollision;

}
