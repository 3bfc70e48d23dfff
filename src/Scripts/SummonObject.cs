/*
 * Enemy summon spell. Each cast rolls the configured groups for prefabs, picks a walkable point
 * near the closest player for each, and spawns them in the caster's room, optionally waiting for a
 * pooled teleport to signal. Spawned enemies are tracked until they die, and casting is allowed
 * only while fewer than the limit are alive.
 */
using System.Collections.Generic;
using UnityEngine;

public class SummonObject : NewSpell
{
    private readonly UnitEnemy     enemy;
    private readonly SummonData       data;

    // Список призванных монстров
    private readonly List<UnitEnemy> aliveEnemys;
    
    /// <summary>
    /// With limitAliveEnemies 3, two live summons allow a cast and three block it.
    /// </summary>
    public override bool IsCanCast => aliveEnemys == null || aliveEnemys.Count < data.limitAliveEnemies;

    public SummonObject( UnitEnemy enemy, SpellData data )
    {
        this.enemy = enemy;
        this.data  = data as SummonData;
        
        aliveEnemys = new List<UnitEnemy>( this.data.limitAliveEnemies );
    }

    /// <summary>
    /// The cast position is ignored; each summon gets its own point.
    /// </summary>
    public override void Execute( Vector3 c)
    {
        var actualRoom = enemy.ParentRoom;
        
        if ( actualRoom == null )
        {
            return;
        }

        var summoned = GetRandomObjects();

        for (int i = 0; i < summoned.Length; ++i)
        {
            var obj = summoned[i];
            var pos = SummonPosition;
            // With a teleport helper, the spawn waits for OnSummon. Without one, the teleport
            // still appears and the spawn happens at once.
            if ( data.useTeleport && data.enemyTeleport != null )
            {
                var teleport = ZoneManager.Instance.ZoneObjectPool.GetObject(data.enemyTeleport);
                teleport.transform.position = pos;

                SummonTeleportAnimation animHelper = teleport.GetComponent<SummonTeleportAnimation>();

                if (animHelper != null)
                {
                    // obj and pos are declared inside the loop, so each handler keeps its own
                    // values.
                    animHelper.OnSummon += () => SpawnObject(obj, pos, actualRoom);
                    continue;
                }
            }

            SpawnObject(obj, pos, actualRoom);
        }
    }

    private void SpawnObject(GameObject obj, Vector3 pos, Room room)
    {
        // Objects without UnitEnemy are still instantiated, but they are neither added to the room
        // nor tracked.
        var summoned = Object.Instantiate(obj, pos, Quaternion.identity, room.EnemiesContainer).GetComponent<UnitEnemy>();
                    
        if ( summoned != null )
        {
            // Контейнер мобов в комнате
            room.AddEnemy( summoned );

            // призваный моб
            aliveEnemys.Add( summoned );

            // подписываемся на момент смерти каждого призванного моба
            summoned.OnDie += () =>
            {
                // Removing the enemy on death frees a slot for IsCanCast.
                aliveEnemys.Remove( summoned );
            };
        }
    }
    
    private GameObject[] GetRandomObjects()
    {
        var objectList = new List<GameObject>();
        foreach ( var group in data.unitsToSummon )
        {
            // A group is kept only when the roll is below its probability, and a null pick from it
            // is skipped.
            if (enemy.stateRandom.Range(0, 100) >= group.probability) {
                continue;
            }

            var randomObject = PercentHelper.GetRandomObject( group.items, enemy.stateRandom );

            if ( randomObject == null )
            {
                continue;
            }

            objectList.Add( randomObject );
        }

        return objectList.ToArray();
    }

    /// <summary>
    /// Evaluated on each read, so every summon gets a separate random point around the closest
    /// player's center.
    /// </summary>
    private Vector3 SummonPosition =>
        enemy.ParentRoom.GetRandomWalkablePointFC_TR( enemy.closestPlayer.Center, 
                                                      enemy.stateRandom, 
                                                      Direction2.None, 
                                                      1, 
                                           data.distanceFromPlayer ); 
}
