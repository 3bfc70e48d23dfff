/*
 * Asset holding the enemy prefabs that may appear in a zone.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ZoneMonstersList", menuName = "MissionConfig/ZoneMonstersList")]
public class ZoneMonstersList : ScriptableObject
{
    public List<UnitEnemy> zonePossibleMonsters;
}
