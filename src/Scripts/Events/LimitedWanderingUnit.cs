/*
 * Enemy that alternates between standing still and wandering to random points within
 * wanderingRadius of where its wandering state first started; maxMoveTime is passed to that state
 * as its timing argument. Disabling it while alive resets it to idle.
 */
using UnityEngine;
using Spine.Unity;
using System;

//Enemy that stay on place and wandering around spawn point
public class LimitedWanderingUnit : UnitEnemy
{
    [Range(1f, 30f)]
    public float maxMoveTime = 3f;
    [Range(1f, 20f)]
    public float wanderingRadius = 1f;

    private UnitState movement;
    private UnitState idle;

    protected override void InitStates()
    {
        idle = new CommonIdleStandStill(this);
        movement = new LimitedWanderingState(this, maxMoveTime, wanderingRadius);
        death = new CommonDeath(this);
        endGame = new CommonIdleState(this);
        // Each state links to the other and to itself, so idle and movement can follow one another
        // in any order.
        idle.AddLinks(movement, idle);
        movement.AddLinks(idle, movement);
        death.AddLinks();
        ChangeState(idle);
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
