/*
 * Projectile spell asset: bullet prefab, speed, the effects the bullet carries and cast sounds,
 * turned into a ProjectileCast for a given enemy.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewProjectileSpell", menuName = "Enemies/ProjectileSpell")]
public class ProjectileCastData : SpellData
{
    [SerializeField] public Bullet                projectilePrefab;
    [SerializeField] public float                 projectileSpeed;
    [SerializeField] [Space(20)] 
    public           List<EffectContainer>        specialEffects;
    [SerializeField] public AudioClip[]           castSound;

    public override NewSpell GetSpellInstance( UnitEnemy enemy )
    {
        return new ProjectileCast( enemy, this );
    }
}
