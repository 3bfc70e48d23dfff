/*
 * A unit state that holds the idle animation and, when the enemy has a sound component, plays a
 * looping idle sound from Start until Finish.
 */
using Sounds;
using UnityEngine;

public class TVIdle : UnitState
{
    private UnitEnemy enemy;

    private AudioSourceObject loopingSound;

    public TVIdle(UnitEnemy enemy)
    {
        this.enemy = enemy;
        changerState = enemy;
    }

    public override bool isCanTransition => true;

    public override void Start()
    {
        enemy.anim.SetBool("Idle", true);

        if(enemy.sfx != null)
            loopingSound = enemy.sfx.PlaySound(SoundClipType.Idle);
    }

    public override void Finish()
    {
        enemy.anim.SetBool("Idle", false);
        enemy.anim.speed = 1f;

        if (enemy.sfx != null)
            enemy.sfx.StopLoopingSound(loopingSound);
    }
}
