/*
 * Runs a grenade-throwing enemy with no gun that repositions, throws, falls back to melee, reacts
 * to hits and dies through a state machine built in InitStates. The reposition, melee and throw
 * states each get their own percentage chance, and the throw state is given "Throw" as its event
 * name. Gaining ownership or being disabled returns a living unit to idle.
 */
using UnityEngine;

public class CommonThrowingEnemy : UnitEnemy
{
    #region ValuesRegion
    [Space(20)]
    [Range(0, 100)]
    public int changePositionChance = 100;
    [Range(0, 100)]
    public int meleeChance = 100;
    [Range(0, 100)]
    public int throwChance = 100;

    [Range(0, 60)]
    public float maxRunningTime;
    public GameObject[] grenades;
    public Transform throwAnchor;
    #endregion

    #region StateRegion
    UnitState idle;
    UnitState changePosition;
    UnitState meleeAttack;
    UnitState hit;
    UnitState grenade;

    /// <summary>
    /// In these links the grenade state follows only changePosition, so idle cannot throw directly.
    /// hit is entered only from DisplayDamage, and death and endGame have no outgoing links.
    /// </summary>
    protected override void InitStates()
    {
        idle = new CommonIdleState(this);
        changePosition = new RangedChangePosition(this, maxRunningTime, changePositionChance);
        meleeAttack = new CommonMeleeAttack(this, meleeChance);
        grenade = new EnemyThrowAttackState(this, grenades, throwAnchor, throwChance, "Throw");
        hit = new CommonHit(this);
        death = new CommonDeath(this);
        endGame = new CommonIdleState(this);

        // ---------------------------------------------------------------- Линки

        idle.AddLinks(new UnitState[] { changePosition, meleeAttack, idle });
        changePosition.AddLinks(new UnitState[] { grenade, meleeAttack, idle, changePosition });
        grenade.AddLinks(new UnitState[] { changePosition, meleeAttack, idle });
        meleeAttack.AddLinks(new UnitState[] { changePosition, meleeAttack, idle });

        hit.AddLinks(new UnitState[] { changePosition, meleeAttack, idle });

        death.AddLinks();
        endGame.AddLinks();
        //---------------------------------------------------------------

        AddStatesToDic(new UnitState[] { idle, changePosition, meleeAttack, grenade, hit, death, endGame });
        ChangeState(idle);

        base.InitStates();
    }
    #endregion

    #region NetLogic
    public override void SetOwnerStatus()
    {
        var prevStatus = netStatus;
        base.SetOwnerStatus();

        // Idle is forced only when the status before the base call was not Owner and the unit is
        // alive.
        if (prevStatus != OwnershipStatus.Owner && !isDead)
        {
            ChangeState(idle);
        }
    }
    #endregion

    #region VisualizeFunc
    /// <summary>
    /// A dead unit shows nothing; otherwise stateRandom rolls hitAnimationChance after the visual
    /// to decide on the hit state.
    /// </summary>
    protected override void DisplayDamage()
    {
        if (isDead)
        {
            return;
        }
        VisualizeHit();
        if (stateRandom.Dice(hitAnimationChance))
        {
            ChangeState(hit);
        }
    }
    #endregion

    /// <summary>
    /// A living unit drops back to idle before the base disable runs.
    /// </summary>
    protected override void OnDisable()
    {
        if (currentState != death)
        {
            ChangeState(idle);
        }

        base.OnDisable();
    }
}
