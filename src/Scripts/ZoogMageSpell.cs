/*
 * Spell that buffs every Zoog enemy in the current room, then heals those below their health
 * limit, placing all effects at the cast position.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZoogMageSpell : NewSpell
{
    [SerializeField] private List<EffectContainer>  buffs = new List<EffectContainer>();
    [SerializeField] private EffectContainer        heal;

    public override void Execute( Vector3 castPosition )
    {
        Room curRoom = ZoneManager.Instance.actualLocation as Room;

        if ( curRoom == null )
        {
            return;
        }
        var zoog = curRoom.enemyList.FindAll(x => x.monsterRace == EnemyRace.Zoog);
        
        foreach ( UnitEnemy enemy in zoog )
        {
            foreach ( EffectContainer buff in buffs )
            {
                enemy.SetEffect( buff.effectFactory.GetEffect(), castPosition );
            }
        }
        
        // This second pass compares current health with the limit, so Zoogs at full health receive
        // only the buffs.
        foreach ( UnitEnemy enemy in zoog )
        {
            if ( enemy.unitStatsManager.health.Value < enemy.unitStatsManager.healthLimit.Value )
            {
                enemy.SetEffect( heal.effectFactory.GetEffect(), castPosition );
            }
        }
    }
}
