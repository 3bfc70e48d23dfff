/*
 * Enemy that stays in place: it registers only idle, death and end-game states, and idle links
 * only to itself. Hits just show the hit visual while it is alive, and gaining ownership or being
 * disabled puts it back to idle unless it is dead.
 */
using UnityEngine;
using System;
//Object that stay on place
public class IdlingUnit : UnitEnemy
{
    private UnitState idle;

    protected override void InitStates()
    {
        idle = new CommonAnimLoopState(this, () => { return false; }, "Idle", null);
        death = new CommonDeath(this);
        endGame = new CommonIdleState(this);
        idle.AddLinks(idle);
        death.AddLinks();
        AddStatesToDic(idle, death, endGame);
        ChangeState(idle);
    }

    //Set owner status for object
    public override void SetOwnerStatus()
    {
        // Captured before the base call so that idle is restarted only when this unit was not
        // already the owner.
        var oldStatus = netStatus;
        base.SetOwnerStatus();
        if (currentState == death) { return; }
        if (oldStatus != OwnershipStatus.Owner)
        {
            ChangeState(idle);
        }
    }

    //Show visual damage handle
    protected override void DisplayDamage()
    {
        if (isDead) { return; }
        VisualizeHit();
    }

    //Stop all logic when disabled
    protected override void OnDisable()
    {
        if (currentState != death)
        {
            ChangeState(idle);
        }
        base.OnDisable();
    }
}
