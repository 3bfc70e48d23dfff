/*
 * Enemy trap run by a five-state machine: hidden, show, attack, idle and hide. Trigger callbacks
 * record whether the player is inside, and leaving starts a timer that sends an attacking trap to
 * hide after deactivationTime. Die does not remove the trap: it sets a recovery deadline during
 * which isPlayerWithin stays false, switches to hide and restores health. ChangeState enables the
 * damage receiver only in show, attack or idle, and SetDamage and DisplayDamage follow the same
 * rule.
 */
using System.Collections;
using UnityEngine;
using Spine;
using Spine.Unity;

public class TentacleTrap : UnitEnemy
{
    [Tooltip("Список эффектов, накладываемых на игрока при срабатывании")]
    public EffectContainer[] effects;

    [Tooltip("Время деактивации после ухода игрока из ловушки")]
    public float deactivationTime = 3.0f;
    [Header("Свойства Tentacle Trap")]
    [Tooltip("Через сколько сек. повторно наносит урон")]
    public float damagePeriod = 1.0f;
    [Tooltip("Время перезарядки ловушки после 'смерти'")]
    public float timeLiveRecovery;

    private bool _playerWithin = false;
    private bool _isCanAttack = false;
    /// <summary>
    /// timerAlive is the Time.time before which the trap ignores the player after Die; _isCanAttack
    /// is set only through SetActiveAttackMode.
    /// </summary>
    private float timerAlive;

    [HideInInspector]
    public float currentHealth;

    #region States
    UnitState hidden;
    UnitState show;
    UnitState attack;
    UnitState idle;
    UnitState hide;
    #endregion
    bool deactTimerOn = false;

    Coroutine deactTimer;

    [HideInInspector]
    public SkeletonAnimation skAnim;

    protected override void InitStates()
    {
        hidden = new TentacleTrapHidden(this);
        show = new TentacleTrapShow(this);
        attack = new TentacleTrapAttack(this);
        idle = new TentacleTrapIdle(this);
        hide = new TentacleTrapHide(this);

        // Each AddLinks call lists the states that state may move to; hidden is started at once,
        // and base.InitStates runs after skAnim is fetched.
        hidden.AddLinks(show, hidden);
        show.AddLinks(attack, idle, hide);
        attack.AddLinks(attack, idle, hide);
        idle.AddLinks(attack, idle, hide);
        hide.AddLinks(hidden, show);

        currentState = hidden;
        currentState.Start();

        skAnim = GetComponent<SkeletonAnimation>();
        base.InitStates();
    }

    /// <summary>
    /// An invulnerable, trap-immune or invisible player is never marked inside; re-entry cancels a
    /// pending deactivation timer.
    /// </summary>
    public void OnPlayerTrigerEnter()
    {
        if (IsPlayerInvulnerable())
        {
            return;
        }

        _playerWithin = true;
        if (deactTimerOn)
        {
            StopCoroutine(deactTimer);
            deactTimerOn = false;
        }
    }

    public void OnPlayerTrigerExit()
    {
        _playerWithin = false;
        // The timer is not started twice, and StartCoroutine needs an active object.
        if (!deactTimerOn && gameObject.activeInHierarchy)
        {
            deactTimer = StartCoroutine(DeactivationTimer());
        }
    }

    public bool isPlayerWithin
    {
        get
        {
            // Example: Die at Time.time 10 with timeLiveRecovery 5 gives timerAlive 15, so until
            // then the player is not reported inside even while standing in the trigger.
            return _playerWithin && timerAlive < Time.time;
        }
    }

    public bool isCanAttack
    {
        get
        {
            return isPlayerWithin && _isCanAttack;
        }
    }

    protected override void OnDisable()
    {
        // A disabled trap is returned to hidden unless it is dead, so it is hidden when enabled
        // again.
        if (currentState != death)
            ChangeState(hidden);
        base.OnDisable();
    }

    private IEnumerator DeactivationTimer()
    {
        deactTimerOn = true;
        yield return new WaitForSeconds(deactivationTime);
        deactTimerOn = false;

        // Only an attacking trap is sent to hide when the timer ends; show and idle are left
        // unchanged here.
        if (currentState == attack)
        {
            ChangeState(hide);
        }
    }

    private bool IsPlayerInvulnerable()
    {
        UnitPlayer player = PlayerManager.instancePlayer;
        return player.IsInvulnerable || player.GetPassiveEffects(PassiveEffectType.TrapsImmune)!=null || player.isInvisible;
    }

    public void SetActiveAttackMode(bool isActive)
    {
        // Turning attack on is refused while the player is protected; turning it off always goes
        // through.
        if (isActive && IsPlayerInvulnerable())
        {
            _isCanAttack = false;
        }
        else
        {
            _isCanAttack = isActive;
        }
        
    }

    public override void SetDamage(Damage effect, Vector3 hitPoint)
    {
        if (currentState != show && currentState != attack && currentState != idle)
            return;
        base.SetDamage(effect, hitPoint);
    }

    public override void Die()
    {
        timerAlive = Time.time + timeLiveRecovery;
        ChangeState(hide);
        // Health is refilled at once; TentacleTrapShow copies the Health stat total into
        // currentHealth on the next emergence.
        unitStatsManager.RestoreHealth();
    }

    protected override void DisplayDamage()
    {
        if (currentState == show || currentState == attack || currentState == idle)
            VisualizeHit();
    }

    public override void ChangeState(UnitState newState)
    {
        // The damage receiver is on only in visible states; the obstacle collider is on in every
        // state except hidden.
        if (damageReciever!=null)
            damageReciever.enabled = newState == show || newState == attack || newState == idle;
        if (obstacleCollider!=null)
            obstacleCollider.enabled = !(newState == hidden);
        base.ChangeState(newState);
    }
}
