/*
 * Wandering enemy that does not take damage from hits: its first hit while alive switches it into
 * a rebirth state built from rebirthEffect and rebirthUnit. Idle and wandering link to each other,
 * while rebirth and death get no links. An ownership change resets a living unit to idle.
 */
using UnityEngine;

public class WanderingUnitWithRebirth : UnitEnemy
{
    [Range(1, 30)]
    public float maxMoveTime = 3f;

    public Animator rebirthEffect;
    public UnitEnemy rebirthUnit;

    private UnitState movement;
    private UnitState idle;
    private UnitState rebirth;

    protected override void InitStates()
    {
        idle = new CommonIdleStandStill(this);
        movement = new WanderingState(this, maxMoveTime);
        rebirth = new RebirthState(this, rebirthEffect, rebirthUnit);
        death = new CommonDeath(this);
        endGame = new CommonIdleState(this);

        idle.AddLinks(movement, idle);

        movement.AddLinks(idle, movement);

        rebirth.AddLinks();

        death.AddLinks();

        AddStatesToDic(idle, movement, rebirth, death, endGame);
        ChangeState(idle);
        base.InitStates();
    }

    public override void SetOwnerStatus()
    {
        var oldStatus = netStatus;
        base.SetOwnerStatus();
        // Если статус изменился на OBSERVABLE
        // В этом случае возможна ситуация, где
        // Состояние на фазу ниже, чем у Owner'а
        // Поэтому необходимо вернуть состояние в idle
        if (currentState == death)
            return;

        // Only a unit whose status before the change was not Owner is reset to idle; one that was
        // already owner keeps its current state.
        if (oldStatus != OwnershipStatus.Owner)
        {
            ChangeState(idle);
        }
    }
    protected override void DisplayDamage()
    {
        if (isDead)
            return;

        VisualizeHit();
    }

    public override void SetDamage(Damage effect, Vector3 hitPoint)
    {
        // Any hit while alive and not already in rebirth enters rebirth; the damage and hit point
        // are not used, and base damage handling is not called.
        if (currentState != rebirth && !isDead)
            ChangeState(rebirth);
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
