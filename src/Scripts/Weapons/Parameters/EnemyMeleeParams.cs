using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Melee attack of an enemy (or a pet): one damage set per attack animation (attacks[0] is the common one),
/// range and speed, plus the stat bonuses of the unit.
/// </summary>
[System.Serializable]
public class EnemyMeleeParams
{
    private const float MinAttackRange = 0.5f;
    private const float MinAttackSpeed = 0.1f;

    private UnitStatsManager unitStats;

    [Header("Атаки (урон и эффекты каждой анимации атаки)")]
    public List<RangedDamageContainer> attacks = new List<RangedDamageContainer>() { new RangedDamageContainer() };

    [Tooltip("Дальность атаки, юнитов")]
    public float atkRange = 1.5f;
    [Tooltip("Атак в секунду")]
    public float atkSpeed = 1f;
    [Tooltip("Звук атаки")]
    public AudioClip attackSound;

    public void Initialize(UnitStatsManager unitStats)
    {
        this.unitStats = unitStats;
    }

    public float AtkBonus => unitStats != null ? unitStats.meleeAtkDamageBonus.Value : 0f;

    public float AtkRange
    {
        get
        {
            float calced = atkRange + (unitStats != null ? unitStats.meleeAtkRangeBonus.Value : 0f);
            return calced < MinAttackRange ? MinAttackRange : calced;
        }
    }

    public float AtkSpeed
    {
        get
        {
            float calced = atkSpeed + (unitStats != null ? unitStats.meleeAtkSpeedBonus.Value : 0f);
            return calced < MinAttackSpeed ? MinAttackSpeed : calced;
        }
    }

    public RangedDamageContainer GetAttack(int index)
    {
        if (attacks == null || attacks.Count == 0) return null;
        return attacks[Mathf.Clamp(index, 0, attacks.Count - 1)];
    }
}
