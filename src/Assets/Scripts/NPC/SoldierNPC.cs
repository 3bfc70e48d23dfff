/*
 * A soldier NPC built on UnitEnemy that idles, moves to points on request and reacts to hits. Its
 * states are built in InitStates and it starts in idle. Damage is queued through the effect
 * manager, and the animator's facing can be set directly.
 */
using System;
using UnityEngine;

public class SoldierNPC : UnitEnemy
{
    private UnitState idle;
    private UnitState hit;
    private MoveNPCState movement;
    
    protected override void InitStates()
    {
        idle = new CommonIdleStandStill(this);
        hit = new CommonHit(this);
        movement = new MoveNPCState(this);
        death = new CommonDeath(this);
        endGame = new CommonIdleStandStill(this);
        
        idle.AddLinks(idle);
        movement.AddLinks(idle);
        hit.AddLinks(idle);
        death.AddLinks();
        endGame.AddLinks();
        
        currentState = idle;
        currentState.Start();

        base.InitStates();
    }
    
    public override void SetDamage(Damage effect, Vector3 hitPoint)
    {
        // Hands effectManager the result of Clone rather than the caller's Damage object, and
        // records the hit point in lastHitPoint.
        effect = effect.Clone();

        lastHitPoint = hitPoint;
        effectManager.SetEffect(effect);
    }

    public void SetDirection(Direction4 dir)
    {
        // The Direction4 value is sent as its integer, so the animator's Direction parameter must
        // follow the enum's numbering.
        anim.SetInteger("Direction", (int)dir);
    }

    protected override void DisplayDamage()
    {
        if (isDead) return;

        VisualizeHit();

        if (RandomHelper.Dice(hitAnimationChance))
        {
            ChangeState(hit);
        }
    }

    protected override void OnDisable()
    {
        // Any disable outside death puts it back in idle, so enabling it again does not resume a
        // move or a hit.
        if (currentState != death)
        {
            ChangeState(idle);
        }

        base.OnDisable();
    }
    
    public void MoveToPoint(Vector3 point, System.Action callback)
    {
        movement.targetPosition = point;
        movement.callback = callback;
        ChangeState(movement);
    }
}
