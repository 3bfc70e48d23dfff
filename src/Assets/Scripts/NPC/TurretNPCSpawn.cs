/*
 * The turret's emerge state. It triggers the Spawn animation and sound, then waits for the
 * animation's OnSpawnEnd event. That event restores the shadow, runs onSpawnEnd and allows a state
 * change.
 */
using Sounds;
using UnityEngine;

public class TurretNPCSpawn : UnitState
{
    private UnitEnemy enemy;
    public System.Action onSpawnEnd;

    private bool isSpawned;

    public TurretNPCSpawn(UnitEnemy enemy)
    {
        this.enemy = enemy;
        changerState = enemy;
    }

    public override void Start()
    {
        isSpawned = false;
        
        enemy.shadow.enabled = false;
        enemy.anim.SetTrigger("Spawn");
        
        if(enemy.sfx != null)
            enemy.sfx.PlaySound(SoundClipType.Special);
    }

    public override bool isCanTransition => false;

    public override void Finish() => enemy.shadow.enabled = true;

    public override void Update()
    {
        if (!isSpawned)
            return;
        
        CheckChangeState();
    }

    public override void SetAnimEvent(string eventName)
    {
        if (eventName == "OnSpawnEnd")
        {
            enemy.shadow.enabled = true;
            isSpawned = true;
            
            // The callback runs before the state check, so it sees the turret still in the spawn
            // state.
            onSpawnEnd?.Invoke();
            CheckChangeState();
        }
    }
}
