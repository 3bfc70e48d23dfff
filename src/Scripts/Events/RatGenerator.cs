/*
 * Spawner unit that, while active, counts time on GlobalTime.onUpdate and every spawnTime seconds
 * instantiates a random prefab from enemyPrefabs at its own position in the current room. Its life
 * is the isActive flag: isDead reads it, damage shows the hit visual only while it is set, and Die
 * clears it, closing the animator and stopping spawns. InitRandom must run before the first spawn,
 * because SpawnRat draws from random.
 */
using System.Collections.Generic;

using UnityEngine;

public class RatGenerator : UnitEnemy, IUsePredictableRandom
{
    [Header("Настройки RatGenerator")]
    [SerializeField, Tooltip("Префабы монстров.")]
    private List<UnitEnemy> enemyPrefabs = new List<UnitEnemy>();

    [SerializeField, Tooltip("Активен ли при старте?"), ]
    private bool activeOnStart;

    [SerializeField, Tooltip("Время респауна монстра, сек"), Range(0f, 25f)]
    private float spawnTime;

    private float currentTime;

    private bool isActive;

    private ThreadRandom random;

    protected override void OnEnable()
    {
        // When inactive, it shows the closed pose and returns without subscribing RespawnCycle.
        if (!isActive && anim.enabled) {
            anim.SetBool("Open", false);
            anim.SetBool("Close", true);
            return;
        }

        GlobalTime.onUpdate += RespawnCycle;
    }

    protected override void InitStates()
    {
        if (activeOnStart) {
            anim.SetBool("Open", true);
            isActive = true;
        }
    }

    protected override void PostInitialize()
    {
        unitStatsManager.OnGetDamage += GetDamage;
    }

    public override bool isDead => !isActive;

    public override void Die()
    {
        if(anim != null) {
            anim.SetBool("Open", false);
            anim.SetBool("Close", true);
        }
        if (obstacleCollider != null) { obstacleCollider.enabled = false; }
        if (agent != null) { agent.enabled = false; }
        diedCompletely = true;
        isActive = false;
    }

    void SpawnRat()
    {
        var room = ZoneManager.Instance.actualLocation as Room;
        if (room == null) { return; }

        int index = random.Range(0, enemyPrefabs.Count);

        var enemy = Instantiate(enemyPrefabs[index], transform.position, Quaternion.identity);
        // Copies the generator's flip so the spawned enemy faces the same way.
        enemy.spriteRenderer.flipX = spriteRenderer.flipX;
        enemy.transform.parent = room.EnemiesContainer;
        room.AddEnemy(enemy);

        var rat = enemy as IRat;
        if (!(enemy is IRat)) { Debug.LogWarning("Попытка заспавнить не крысу (Rat) из крысиной норы"); }
        // A prefab that does not implement IRat is still spawned and added to the room, but only
        // logs the warning and gets no InitRat call.
        rat?.InitRat();
    }

    void GetDamage()
    {
        if (!isActive) { return; }
        VisualizeHit();
    }

    void RespawnCycle()
    {
        if (!isActive) { return; }
        currentTime += Time.deltaTime;
        // With spawnTime 0 this check passes every frame, so one enemy spawns per update.
        if(currentTime >= spawnTime) {
            currentTime = 0.0f;
            SpawnRat();
        }
    }
    protected override void OnDisable()
    {
        unitStatsManager.OnGetDamage -= GetDamage;
        GlobalTime.onUpdate -= RespawnCycle;
    }

    public void InitRandom()
    {
        random = new ThreadRandom();
    }
}
