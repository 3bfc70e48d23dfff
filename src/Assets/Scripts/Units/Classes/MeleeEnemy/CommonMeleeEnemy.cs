/*
 * Builds the enemy's state machine: idle, chase, melee attack, hit, death and a second idle state
 * for the game's end, with the inspector chances passed to chase and attack. Taking ownership,
 * taking damage and being disabled send it back to idle or into hit, except once it is dead.
 */
using UnityEngine;

/// <summary>
/// A plain melee enemy: idles, chases the player it sees, strikes him within reach, flinches from hits, dies.
/// </summary>
public class CommonMeleeEnemy : UnitEnemy
{
    [Space(20)]
    [Header("Настройки Common Melee Enemy")]
    [Range(0, 100)]
    public int dodgeChance = 100;
    [Range(1, 10)]
    public float dodgeSpeedMultiplier = 1;
    [Range(0, 100)]
    public int meleeChance = 100;

    UnitState idle;
    UnitState chase;
    UnitState meleeAttack;
    UnitState hit;

    protected override void InitStates()
    {
        idle = new CommonIdleState(this);
        chase = new CommonMeleeChase(this, dodgeChance, dodgeSpeedMultiplier);
        meleeAttack = new CommonMeleeAttack(this, meleeChance);
        hit = new CommonHit(this);
        death = new CommonDeath(this);
        endGame = new CommonIdleState(this);

        idle.AddLinks(chase, meleeAttack, idle);
        chase.AddLinks(meleeAttack, chase, idle);
        meleeAttack.AddLinks(chase, meleeAttack, idle);
        hit.AddLinks(chase, meleeAttack, idle);
        death.AddLinks();
        endGame.AddLinks();

        AddStatesToDic(idle, chase, meleeAttack, hit, death, endGame);
        // The enemy starts in idle before the base setup runs.
        ChangeState(idle);

        base.InitStates();
    }

    public override void SetOwnerStatus()
    {
        // A dead enemy keeps its state and ownership status.
        if (currentState == death)
        {
            return;
        }

        var prevStatus = netStatus;
        base.SetOwnerStatus();

        // Whenever the status before was not Owner, the enemy restarts in idle.
        if (prevStatus != OwnershipStatus.Owner)
        {
            ChangeState(idle);
        }
    }

    protected override void DisplayDamage()
    {
        if (isDead)
        {
            return;
        }
        VisualizeHit();
        // The hit visual always shows; the hit state comes only with hitAnimationChance.
        if (RandomHelper.Dice(hitAnimationChance))
        {
            ChangeState(hit);
        }
    }

    protected override void OnDisable()
    {
        // A disabled enemy goes back to idle unless dead, so it starts idle when enabled again.
        if (currentState != death)
        {
            ChangeState(idle);
        }

        base.OnDisable();
    }
}
