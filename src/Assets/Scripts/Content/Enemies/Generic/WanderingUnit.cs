/*
 * Enemy that alternates between standing still and wandering for up to maxMoveTime seconds,
 * starting idle. Hits are only shown while alive, and disabling a living unit returns it to idle
 * before the base disable runs.
 */
using UnityEngine;

public class WanderingUnit : UnitEnemy
{
    [Range(1, 30)]
    public float maxMoveTime = 3f;

    private UnitState movement;
    private UnitState idle;

    protected override void InitStates()
    {
        idle = new CommonIdleStandStill(this);
        movement = new WanderingState(this, maxMoveTime);
        death = new CommonDeath(this);
        endGame = new CommonIdleState(this);

        idle.AddLinks(movement, idle);

        movement.AddLinks(idle, movement);

        death.AddLinks();

        ChangeState(idle);
    }
    protected override void DisplayDamage()
    {
        if (isDead)
            return;

        VisualizeHit();
    }

    protected override void OnDisable()
    {
        if (currentState != death)
        {
            ChangeState(idle);
        }
        base.OnDisable();

    }
}
