/*
 * Enemy spell that applies configured effects to units near the caster and then waits out a
 * cooldown. Execute may spawn a pooled visual at the cast position. It then either affects only
 * the caster, or scans the caster's room for enemies or players within spellRadius of the caster's
 * center. It hits every match or only the first.
 */
using UnityEngine;

public class HealEnemiesSpell : NewSpell
{
    private readonly UnitEnemy     enemy;
    private readonly HealEnemiesData  data;

    // время следующего каста
    private float nextSpellTime;

    public HealEnemiesSpell(UnitEnemy enemy, SpellData data)
    {
        this.enemy = enemy;
        // The as cast yields null when the asset is not HealEnemiesData.
        this.data  = data as HealEnemiesData;

    }

    public override void Execute( Vector3 castPosition )
    {
        // следующий каст доступен, только после минимального интервала времени
        nextSpellTime = Time.time + data.minIntervalTime;

        if ( data.vfxObject != null )
        {
            GameObject effect = ZoneManager.Instance.ZoneObjectPool.GetObject( data.vfxObject );
            effect.transform.position = castPosition;
        }

        // selfOnly skips both the radius scan and the choice of side.
        if ( data.selfOnly )
        {
            foreach ( EffectContainer container in data.specialEffects )
            {
                enemy.SetEffect( container.effectFactory.GetEffect(), enemy.VisualCenter );
            }
            return;
        }

        Room room = enemy.ParentRoom;

        if ( data.enemy == UnitType.Enemy )
        {
            foreach ( UnitEnemy enemyInRadius in room.enemyList )
            {
                // With allEnemiesInRadius off, the caster is skipped and the loop stops after the
                // first other live enemy in range, in list order.
                if ( enemyInRadius == null                    ||
                     enemyInRadius.isDead                     ||
                     (!data.allEnemiesInRadius && enemyInRadius == enemy) ||
                     Vector3.Distance( enemy.Center, enemyInRadius.Center ) > data.spellRadius )
                {
                    continue;
                }

                foreach ( EffectContainer container in data.specialEffects )
                {
                    enemyInRadius.SetEffect( container.effectFactory.GetEffect(), enemyInRadius.VisualCenter );
                }

                if ( !data.allEnemiesInRadius )
                {
                    break;
                }
            }
        }
        else if ( data.enemy == UnitType.Player )
        {
            foreach ( UnitPlayer playerInRadius in room.playerList )
            {
                // Players follow the same radius and single-target rules, without a self check.
                if ( playerInRadius                  == null                                ||
                     playerInRadius.isDead                                                  ||
                     Vector3.Distance( enemy.Center, playerInRadius.Center ) > data.spellRadius )
                {
                    continue;
                }

                foreach ( EffectContainer container in data.specialEffects )
                {
                    playerInRadius.SetEffect( container.effectFactory.GetEffect(), playerInRadius.VisualCenter );
                }
                if ( !data.allEnemiesInRadius )
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The test is strictly later than the stored time. A cast at 5 with minIntervalTime 10 allows
    /// the next cast once Time.time passes 15. The cooldown starts even if nothing was affected.
    /// </summary>
    public override bool IsCanCast => Time.time > nextSpellTime;
}
