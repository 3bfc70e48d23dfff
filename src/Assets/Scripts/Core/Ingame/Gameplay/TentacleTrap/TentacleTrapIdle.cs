/*
 * Idle state: picks one of two looping idle animations at random, loops the chase sound, and
 * leaves once the player is gone or attack mode turns on.
 */
using UnityEngine;

public class TentacleTrapIdle : UnitState
{
    private TentacleTrap enemy;
    private Sounds.AudioSourceObject loopingSound;

    public override bool isCanTransition
    {
        get
        {
            // Valid only while the player is inside with attack off; Update asks for a change as
            // soon as this fails.
            return !enemy.isCanAttack && enemy.isPlayerWithin;
        }
    }


    public TentacleTrapIdle(TentacleTrap enemy)
    {
        this.enemy = enemy;
        changerState = enemy;
    }

    public override void Start()
    {
        enemy.skAnim.AnimationState.SetAnimation(0, RandomHelper.Coin() ? "Idle" : "Idle2", true);

        if (enemy.sfx != null)
        {
            loopingSound = enemy.sfx.PlaySound(Sounds.SoundClipType.Chase);
        }
    }


    public override void Update()
    {
        if (!isCanTransition) CheckChangeState();
    }

    public override void Finish()
    {
        if (enemy.sfx != null)
        {
            enemy.sfx.StopLoopingSound(loopingSound);
        }
    }

}
