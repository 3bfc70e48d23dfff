/*
 * Heal spell asset holding the side to affect, radius, single or all targets, cooldown, effects,
 * visual and a self-only switch.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewHealEnemiesSpell", menuName = "Enemies/HealSpell")]
public class HealEnemiesData : SpellData
{
    /// <summary>
    /// Enemy or Player selects which room list is scanned; any other value affects no one unless
    /// selfOnly is set.
    /// </summary>
    public UnitType enemy = UnitType.Enemy;
    public float    spellRadius;
    public bool     allEnemiesInRadius = true;
    public float    minIntervalTime    = 10f;

    [Header("Специальные эффекты")]
    public List<EffectContainer> specialEffects = new List<EffectContainer>();
    public GameObject            vfxObject;
    public bool                  selfOnly      = false;

    public override NewSpell GetSpellInstance( UnitEnemy enemy )
    {
        return new HealEnemiesSpell( enemy, this );
    }
}
