/*
 * An NPC that turns into an enemy. The first damage or SpawnEnemy call instantiates the enemy
 * prefab inside the current room, registers it with the room and deactivates this object.
 */
using System;
using UnityEngine;

public class EnemyNPC : Unit
{
    public UnitEnemy enemy;

    private bool isSpawnedEnemy;

    public event Action OnSpawnEnemy; 

    private void Awake()
    {
        type = UnitType.NPC;
    }

    public override void SetDamage(Damage damage, Vector3 hitPoint)
    {
        SpawnEnemy();
    }

    public void SpawnEnemy()
    {
        if (isSpawnedEnemy)
            return;

        // The flag is set before the checks, so a failed attempt is never retried. A location that
        // is not a Room leaves the NPC active without spawning anything.
        isSpawnedEnemy = true;
        if (enemy == null)
        {
            Debug.LogError("NotSpawnEnemy on npc " + gameObject.name);
            DisableNpc();
            return;
        }

        Room room = ZoneManager.Instance.actualLocation as Room;
        
        if (room == null)
            return;
        
        UnitEnemy newEnemy = Instantiate(enemy, transform.position, Quaternion.identity, room.EnemiesContainer);
        room.AddEnemy(newEnemy);
            
        OnSpawnEnemy?.Invoke();
            
        DisableNpc();
    }

    private void OnEnable()
    {
        // Keeps an NPC whose enemy has already spawned hidden if something enables it again.
        if (isSpawnedEnemy)
        {
            DisableNpc();
        }
    }

    private void DisableNpc()
    {
        gameObject.SetActive(false);
    }
}
