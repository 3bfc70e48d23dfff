/*
 * ScriptableObject asset listing how many monsters of each type and race a room holds. It can be
 * created from the MissionConfig asset menu.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RoomMonstersContainer
{
	public EnemyType monsterType;
	public EnemyRace monsterRace;
    public int count;
}

[CreateAssetMenu(fileName = "RoomMonstersList", menuName = "MissionConfig/RoomMonstersList")]
public class RoomMonstersList : ScriptableObject
{
	public List<RoomMonstersContainer> roomMonsters;
}
