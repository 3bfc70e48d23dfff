/*
 * Runs an enemy that lies hidden until damaged, then wakes after a delay, plays a spawn animation
 * and behaves as an ordinary melee chaser. It starts hidden with a kinematic body, and the hiding
 * state is given IsWakedUp, which turns true once WakeUp clears isHidden. The first damage taken
 * while hidden starts a one-second coroutine that calls WakeUp, and isWakeUpStarted keeps later
 * hits from starting another one. WakeUp turns the unit into a common, tagged, shadowed room enemy
 * and enters the spawn state, which leads on to chase, attack or idle.
 */
using System.Collections;
using System;
using UnityEngine;

public class TentaclesBoxEnemy : UnitEnemy
{
    [Space(20)]
    [Header("Настройки Common Melee Enemy")]
    [Range(0, 100)]
    public int dodgeChance = 100;
    [Range(1, 10)]
    public float dodgeSpeedMultiplier = 1;

    private bool isHidden = true;

    UnitState idle;
    UnitState chase;
    UnitState meleeAttack;
    UnitState hiding;
    UnitState starting;

    private bool isWakeUpStarted;
    private Coroutine wakeUpCoroutine;

    /// <summary>
    /// hiding links only to starting, so a hidden unit can leave it only through the spawn
    /// animation. No state is entered here; the hidden flags and kinematic body are reset before
    /// base.InitStates runs.
    /// </summary>
    protected override void InitStates()
    {
        hiding = new CommonAnimLoopState(this, IsWakedUp, "Hide");
        starting = new CommonAnimState(this, "Spawn", "OnSpawnEnd", 3);
        idle = new CommonIdleState(this);
        chase = new CommonMeleeChase(this, dodgeChance, dodgeSpeedMultiplier);
        meleeAttack = new CommonMeleeAttack(this);
        death = new CommonDeath(this);
        endGame = new CommonIdleState(this);

        // ---------------------------------------------------------------- Линки

        hiding.AddLinks(new UnitState[] { starting });
        starting.AddLinks(new UnitState[] { chase, meleeAttack, idle });
        idle.AddLinks(new UnitState[] { chase, meleeAttack, idle });
        chase.AddLinks(new UnitState[] { meleeAttack, chase, idle });
        meleeAttack.AddLinks(new UnitState[] { chase, meleeAttack, idle });

        death.AddLinks();
        endGame.AddLinks();
        //---------------------------------------------------------------

        AddStatesToDic(new UnitState[] { hiding, starting, idle, chase, meleeAttack, death, endGame });

        isHidden = true;
        isWakeUpStarted = false;
        body.isKinematic = true;

        base.InitStates();
    }

    #region NetLogic
    public override void SetOwnerStatus()
    {
        var prevStatus = netStatus;
        base.SetOwnerStatus();
        if (currentState == death)
        {
            return;
        }

        // When ownership arrives, a still-hidden unit goes back to hiding, and any pending wake-up
        // is stopped and its flag cleared, so the next hit seen by this owner starts a fresh
        // delay. An awake unit goes to idle instead.
        if (prevStatus != OwnershipStatus.Owner)
        {
            if (isHidden)
            {
                ChangeState(hiding);
                isWakeUpStarted = false;
                if (wakeUpCoroutine != null)
                {
                    StopCoroutine(wakeUpCoroutine);
                }
            }
            else
            {
                ChangeState(idle);
            }
        }
    }
    #endregion

    #region ReferenceToEffect
    public override void SetDamage(Damage effect, Vector3 hitPoint)
    {
        // Damage is applied normally even while hidden; only the first hit taken in hiding
        // schedules the wake-up.
        base.SetDamage(effect, hitPoint);
        if (isHidden && !isWakeUpStarted)
        {
            StartDelayedWakeUp();
        }
    }
    #endregion

    #region VisualizeFunc
    /// <summary>
    /// This unit has no hit-reaction state, so damage is only visualised.
    /// </summary>
    protected override void DisplayDamage()
    {
        if (isDead)
        {
            return;
        }
        VisualizeHit();
    }
    #endregion

    protected override void OnDisable()
    {
        if (currentState != death)
        {
            ChangeState(idle);
        }

        base.OnDisable();
    }

    #region BlockVariables
    private void StartDelayedWakeUp()
    {
        isWakeUpStarted = true;
        wakeUpCoroutine = StartCoroutine(IEWaitBeforeAction(1.0f, WakeUp));
    }

    /// <summary>
    /// Public, and also called from the delayed coroutine; a unit killed during the delay stays
    /// dead. The component, physics, role, tag, shadow and room registration are all set before
    /// ChangeState(starting).
    /// </summary>
    public void WakeUp()
    {
        if (isDead)
        {
            return;
        }

        enabled = true;
        isHidden = false;
        body.isKinematic = false;
        monsterRole = EnemyRole.Common;
        spriteRenderer.gameObject.tag = "Enemy";
        shadow.enabled = true;
        ParentRoom?.AddEnemy(this);
        ChangeState(starting);
    }

    /// <summary>
    /// Waits the given seconds of scaled game time, then runs the callback if it is not null.
    /// </summary>
    private IEnumerator IEWaitBeforeAction(float time, Action callback)
    {
        yield return new WaitForSeconds(time);
        callback?.Invoke();
    }

    public bool IsWakedUp()
    {
        return !isHidden;
    }
    #endregion
}
