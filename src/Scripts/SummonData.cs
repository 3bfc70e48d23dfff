/*
 * Summon spell asset: the groups to roll, how far from the player to place summons, whether to
 * spawn through a teleport prefab, and the cap on live summons.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewSummonSpell", menuName = "Enemies/SummonSpell")]
public class SummonData : SpellData
{
    public bool useTeleport;
    [Tooltip("Префаб телепорта для монстров")]
    public GameObject enemyTeleport;
    
    public int limitAliveEnemies = 3;
    public float distanceFromPlayer = 4f;
    public List<GameObjectGroup> unitsToSummon = new List<GameObjectGroup>();

    public override NewSpell GetSpellInstance( UnitEnemy enemy )
    {
        return new SummonObject( enemy, this );
    }
}
