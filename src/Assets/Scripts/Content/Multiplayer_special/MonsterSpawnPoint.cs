/*
 * Places one enemy at this component's position and parents it under the room's enemies container.
 * The enemy comes either from the specialEnemy prefab or from a UnitEnemy passed in. Both generate
 * methods return null, spawning nothing, in multiplayer when the room config is flagged
 * isMultiplayerSpawnPoint. Each spawned enemy is added to the room and labelled with a GUID drawn
 * from a ThreadRandom seeded by the string hash of the attached RoomObjectGuid. Because that
 * generator is kept, later spawns from the same point draw the next GUIDs in its sequence.
 * InitializationCheck removes the last spawned enemy if the player is too close.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class MonsterSpawnPoint : MonoBehaviour
{
    [EnumMask]    
    public EnemyType monsterType;
    [EnumMask]
    public EnemyRace monsterRace;
    public EnemyRole monsterRole;
    public GameObject specialEnemy;

    /// <summary>
    /// Last enemy spawned here. AddEnemyToRoom labels this field, not its own argument, so it must
    /// be assigned before that call.
    /// </summary>
    private UnitEnemy myEnemy;
    /// <summary>
    /// Created on the first label request and then reused, so each later spawn from this point gets
    /// the next GUID in the same sequence.
    /// </summary>
    private ThreadRandom threadRandom;
    /// <summary>
    /// Radius, in world units, inside which InitializationCheck destroys the spawned enemy.
    /// </summary>
    private const float MinDistance = 1.5f;

    public UnitEnemy GenerateSpecialEnemy(Room room)
    {
        if (specialEnemy == null)
        {
            return null;
        }
        
        if (ZoneManager.IsMultiplayer && room.config.isMultiplayerSpawnPoint)
        {
            return null;
        }
        
        // The prefab is a plain GameObject, so the UnitEnemy is fetched from the clone after
        // instantiation.
        myEnemy = Instantiate(specialEnemy, transform.position, Quaternion.identity, room.EnemiesContainer).GetComponent<UnitEnemy>();
        AddEnemyToRoom(myEnemy, room);
        return myEnemy;
    }

    public UnitEnemy GenerateEnemy(UnitEnemy enemy, Room room)
    {
        if (null == enemy)
        {
            return null;
        }
        
        if (ZoneManager.IsMultiplayer && room.config.isMultiplayerSpawnPoint)
        {
            return null;
        }
            
        myEnemy = Instantiate(enemy, transform.position, Quaternion.identity, room.EnemiesContainer);
        AddEnemyToRoom(myEnemy, room);
        return myEnemy;
    }

	public void InitializationCheck(Vector2 playerPos)
	{
		// transform.position is converted to Vector2, so z is ignored. Example: a player 1.0 units
		// away is under 1.5, so the enemy is destroyed; at exactly 1.5 it stays.
		if (Vector2.Distance(transform.position, playerPos) < MinDistance)
		{
			if (null == myEnemy)
			{
                return;
            }

            myEnemy.DestroyDie();
		}
	}

    private void AddEnemyToRoom(UnitEnemy enemy, Room room)
    {
        room.AddEnemy(enemy);
        room.AddGuidLabel(myEnemy.gameObject, GetSeededHash(), true);
    }

    private string GetSeededHash()
    {
        // When there is no RoomObjectGuid, the label is an empty string and threadRandom stays
        // null, so the lookup is tried again on the next spawn.
        if (threadRandom == null)
        {
            var roomObjectGuid = GetComponent<RoomObjectGuid>();
            if (roomObjectGuid == null)
            {
                Debug.LogError($"MonsterSpawnPoint: no attached GUID object found");
                return string.Empty;
            }

            var seed = roomObjectGuid.guid.ToString().GetHashCode();
            threadRandom = new ThreadRandom(seed);
        }
        
        return threadRandom.SeededGuid().ToString();
    }
}
