/*
 * Runs an enemy that mixes melee with sequenced ranged fire through a state machine of idle,
 * chase, melee, ranged, hit, death and end-game states. RandomSequenceRangedAttack receives the
 * shoot sequences, rangedChance and the animation flag, and GetShootPosition reports the
 * shootPoint transform's position. Damage enters through SetDamage, is optionally cut by a frontal
 * shield computed from the player's position, and is handed to the effect manager. DisplayDamage
 * then shows it and may switch to the hit state, while gaining ownership or being disabled returns
 * a living unit to idle.
 */
using System;
using UnityEngine;

public class MeleeEnemyWithRangedAttack : UnitEnemy
{
    [Space(20)]
    [Header("Настройки Common Melee Enemy")]
    [Range(0, 100)]
    public int dodgeChance = 100;
    [Range(1, 10)]
    public float dodgeSpeedMultiplier = 1;
    [Range(0, 100)]
    public int rangedChance = 100;
    /// <summary>
    /// Forwarded as the last argument of RandomSequenceRangedAttack.
    /// </summary>
    public bool rangedBasedOnAnimation = true;
    [Tooltip("Имеет ли щит")]
    public bool hasShield;
    [Tooltip("Угол защиты щитом. Биссектрисой угла является вектор движения юнита. Урон, пришедший внутри угла, будет ослаблен")]
    [Range(0, 359)]
    public float shieldAngle = 0;
    [Tooltip("Ослабление урона, в процентах")]
    [Range(0, 100)]
    public float shieldProtection = 0;
    public ShootingSequencesGroup[] shootSequences;
    public Transform shootPoint;

    #region StateRegion
    UnitState idle;
    UnitState chase;
    UnitState meleeAttack;
    UnitState rangedAttack;
    UnitState hit;

    /// <summary>
    /// The ranged attack is reachable from chase, melee, hit and itself but not from idle, so an
    /// idle unit first has to chase or melee before it can shoot. death and endGame get no outgoing
    /// links, and hit is entered only from DisplayDamage.
    /// </summary>
    protected override void InitStates()
    {
        idle = new CommonIdleState(this);
        chase = new CommonMeleeChase(this, dodgeChance, dodgeSpeedMultiplier);
        meleeAttack = new CommonMeleeAttack(this);
        rangedAttack = new RandomSequenceRangedAttack(this, shootSequences, rangedChance, rangedBasedOnAnimation);
        hit = new CommonHit(this);
        death = new CommonDeath(this);
        endGame = new CommonIdleState(this);

        // ---------------------------------------------------------------- Линки

        idle.AddLinks(new UnitState[] { chase, meleeAttack, idle });
        chase.AddLinks(new UnitState[] { rangedAttack, meleeAttack, chase, idle });
        meleeAttack.AddLinks(new UnitState[] { chase, rangedAttack, meleeAttack, idle });
        rangedAttack.AddLinks(new UnitState[] { chase, meleeAttack, rangedAttack, idle });

        hit.AddLinks(new UnitState[] { chase, meleeAttack, rangedAttack, idle });

        death.AddLinks();
        endGame.AddLinks();
        //---------------------------------------------------------------
        AddStatesToDic(new UnitState[] { idle, chase, meleeAttack, rangedAttack, hit, death, endGame });
        ChangeState(idle);

        base.InitStates();
    }
    #endregion

    #region NetLogic
    public override void SetOwnerStatus()
    {
        // A unit in death returns before the base call, so its ownership status is not updated
        // here at all. Otherwise the previous status is captured so idle is forced only when it
        // was not Owner.
        if (currentState == death)
        {
            return;
        }

        var prevStatus = netStatus;
        base.SetOwnerStatus();

        if (prevStatus != OwnershipStatus.Owner)
        {
            ChangeState(idle);
        }
    }
    #endregion

    #region ReferenceToEffect
    public override void SetDamage(Damage effect, Vector3 hitPoint)
    {
        // The shield reduction works on the object returned by Clone, leaving the caller's Damage
        // untouched.
        effect = effect.Clone();
        lastHitPoint = hitPoint;
        if (hasShield)
        {
            ShieldHandleDamage(effect, hitPoint);
        }
        effectManager.SetEffect(effect);
    }
    #endregion

    #region VisualizeFunc
    /// <summary>
    /// Nothing happens once dead; otherwise the hit is visualised and a successful
    /// RandomHelper.Dice roll on hitAnimationChance interrupts the current state with hit.
    /// </summary>
    protected override void DisplayDamage()
    {
        if (isDead)
        {
            return;
        }
        VisualizeHit();
        if (RandomHelper.Dice(hitAnimationChance))
        {
            ChangeState(hit);
        }
    }
    #endregion

    /// <summary>
    /// Only a living unit is reset to idle before the base disable logic.
    /// </summary>
    protected override void OnDisable()
    {
        if (currentState != death)
        {
            ChangeState(idle);
        }

        base.OnDisable();
    }

    #region BlockVariables
    /// <summary>
    /// Treats the angle from this unit toward the player as the incoming direction and checks it
    /// against an arc of shieldAngle degrees around the movement direction, unwrapping arcs that
    /// cross 0 or 360 by adding 360. Example: movement at 0 and shieldAngle 120 give -60..60,
    /// shifted to 300..420; a player at 30 becomes 390 and is inside, while a player at 200 stays
    /// 200 and is outside.
    /// </summary>
    protected virtual void ShieldHandleDamage(Damage damage, Vector3 hitPoint)
    {
        float enemyHitAngle = AngleHelper.Vector2Angle(PlayerManager.instancePlayer.Center - Center);
        float shieldAreaCenter = AngleHelper.Direction2EulerZ(MoveDirection);
        float shieldAreaMin = shieldAreaCenter - shieldAngle / 2;
        float shieldAreaMax = shieldAreaCenter + shieldAngle / 2;

        if (shieldAreaMin < 0)
        {
            if (enemyHitAngle <= shieldAreaMax)
            {
                enemyHitAngle += 360;
            }
            shieldAreaMin += 360;
            shieldAreaMax += 360;
        }
        else if (shieldAreaMax > 360 && enemyHitAngle <= shieldAreaMax - 360)
        {
            enemyHitAngle += 360;
        }

        // Protection is a percentage of the current value: 50 damage and 40 protection leave 50 -
        // 20 = 30.
        if (shieldAreaMin <= enemyHitAngle && enemyHitAngle <= shieldAreaMax)
        {
            // Prot % * dmg
            damage.value -= damage.value * (shieldProtection * 0.01f);
        }
    }
    #endregion

    /// <summary>
    /// shootPoint must be assigned in the inspector; its world position is returned as is.
    /// </summary>
    public override Vector3 GetShootPosition()
    {
        return shootPoint.position;
    }
}
