/*
 * Runs a gun-armed enemy whose idle and end-game states use CommonIdleStandStill, with reposition,
 * cover, sequenced ranged fire, reload, grenade and melee states built in InitStates, each with
 * its own percentage chance. Shots come from one of four shoot-point transforms, picked by the
 * rough diagonal direction to the closest player. CanHitPlayerFromPos moves that muzzle offset
 * onto a candidate position and checks line of sight with an overlap test and a raycast. Gaining
 * ownership or being disabled returns a living unit to idle.
 */
using System;
using UnityEngine;

public class CommonRangedEnemyStandStill : UnitEnemy
{
    #region ValuesRegion
    [Space(20)]
    [Header("Настройки Common Ranged Enemy")]
    [Tooltip("Вниз-влево, вниз-вправо, вверх-влево, вверх-вправо")]
    public Transform[] shootPosition = new Transform[4];

    [Range(0, 100)]
    public int attackChance = 100;
    [Range(0, 100)]
    public int reloadChance = 100;
    public float reloadAnimTime = 1;
    [Range(0, 100)]
    public int changePositionChance = 100;
    [Range(0, 100)]
    public int takeCoverChance = 50;
    [Range(0, 100)]
    public int meleeChance = 100;
    [Range(0, 100)]
    public int throwChance = 100;

    /// <summary>
    /// Handed to both RangedChangePosition and RangedTakeCover.
    /// </summary>
    [Range(0, 60)]
    public float maxRunningTime;

    public bool attackBasedOnAnimation;
    public ShootingSequencesGroup[] shootSequences;

    public GameObject[] grenades;
    public Transform throwAnchor;
    #endregion

    #region StateRegion
    UnitState idle;
    UnitState changePosition;
    UnitState takeCover;
    UnitState meleeAttack;
    UnitState rangedAttack;
    UnitState hit;
    UnitState reload;
    UnitState grenade;

    /// <summary>
    /// Only the ranged attack state counts as attacking; melee and grenade do not.
    /// </summary>
    public override bool IsAttacking => currentState == rangedAttack;

    /// <summary>
    /// The grenade state is given "AttackTrigger" as its event name. reload can follow only
    /// rangedAttack, grenade only changePosition or rangedAttack, and takeCover leads only to
    /// changePosition or idle. hit is entered only from DisplayDamage, and death and endGame have
    /// no way out.
    /// </summary>
    protected override void InitStates()
    {
        idle = new CommonIdleStandStill(this);
        changePosition = new RangedChangePosition(this, maxRunningTime, changePositionChance);
        takeCover = new RangedTakeCover(this, maxRunningTime, takeCoverChance);
        meleeAttack = new CommonMeleeAttack(this, meleeChance);
        rangedAttack = new RandomSequenceRangedAttack(this, shootSequences, attackChance, attackBasedOnAnimation);
        reload = new CommonAnimState(this, "Reload", "ReloadEnd", reloadAnimTime, reloadChance);
        grenade = new EnemyThrowAttackState(this, grenades, throwAnchor, throwChance, "AttackTrigger");
        hit = new CommonHit(this);
        death = new CommonDeath(this);
        endGame = new CommonIdleStandStill(this);

        // ---------------------------------------------------------------- Линки

        idle.AddLinks(new UnitState[] { changePosition, takeCover, rangedAttack, meleeAttack, idle });
        changePosition.AddLinks(new UnitState[] { rangedAttack, takeCover, grenade, meleeAttack, idle, changePosition });
        rangedAttack.AddLinks(new UnitState[] {  takeCover, rangedAttack, changePosition, reload, meleeAttack, idle});
        takeCover.AddLinks(new UnitState[] { changePosition, idle });
        reload.AddLinks(new UnitState[] { takeCover, rangedAttack, changePosition, meleeAttack, idle });
        grenade.AddLinks(new UnitState[] { changePosition, meleeAttack, rangedAttack, idle });
        meleeAttack.AddLinks(new UnitState[] { changePosition, rangedAttack, meleeAttack, idle });

        hit.AddLinks(new UnitState[] { takeCover, changePosition, meleeAttack, rangedAttack, idle });

        death.AddLinks();
        endGame.AddLinks();
        //---------------------------------------------------------------

        AddStatesToDic(new UnitState[] { idle, changePosition, takeCover, meleeAttack, rangedAttack, reload , grenade, hit, death, endGame });
        ChangeState(idle);

        base.InitStates();
    }
    #endregion

    #region NetLogic
    public override void SetOwnerStatus()
    {
        var prevStatus = netStatus;
        base.SetOwnerStatus();

        // The status is captured before the base call, so idle is forced only if it was not Owner
        // and the unit is still alive.
        if (prevStatus != OwnershipStatus.Owner && !isDead)
        {
            ChangeState(idle);
        }
    }
    #endregion

    #region VisualizeFunc
    /// <summary>
    /// A dead unit shows nothing; otherwise the hit visual plays and a successful stateRandom.Dice
    /// roll on hitAnimationChance switches to hit.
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
    /// closestPlayer must be set; the direction to it selects the shoot point, whose position is
    /// projected with OnShootingPlane.
    /// </summary>
    public override Vector3 GetShootPosition()
    {
        Direction4Diagonal enemyRoughDirection = AngleHelper.Vector2Direction4Diagonal(closestPlayer.Center - Center);

        return AngleHelper.OnShootingPlane((Vector2)shootPosition[(int)enemyRoughDirection].position);
    }

    /// <summary>
    /// The direction is taken from pos, but the returned point is the chosen transform's current
    /// world position; callers subtract Center to get an offset.
    /// </summary>
    public Vector2 ShootPointInPosition(Vector2 pos)
    {
        Direction4Diagonal enemyRoughDirection = AngleHelper.Vector2Direction4Diagonal((Vector2)closestPlayer.Center - pos);

        return AngleHelper.OnShootingPlane((Vector2)shootPosition[(int)enemyRoughDirection].position);
    }

    /// <summary>
    /// Example: Center (1,1), chosen shoot point (1.2,1.4) and candidate (4,0) give shootPos
    /// (4.2,0.4), projected onto the shooting plane.
    /// </summary>
    public override bool CanHitPlayerFromPos(Vector3 position)
    {
        Vector3 shootPos = AngleHelper.OnShootingPlane((Vector2)position + (ShootPointInPosition(position) - (Vector2)Center));
        Vector3 direction = AngleHelper.OnShootingPlane((Vector2)closestPlayer.VisualCenter) - shootPos;

        // A collider on hitPlayerMask within 0.05 of the muzzle makes the position unusable.
        int numColliders = Physics.OverlapSphereNonAlloc(shootPos, 0.05f, closeColliders, hitPlayerMask);

        if (numColliders > 0)
        {
            Debug.DrawRay(shootPos, direction, Color.red, 0.06f);
            return false;
        }

        // Up to 20 units along the aim direction; the count is limited by the hitResults buffer
        // length.
        int numSizes = Physics.RaycastNonAlloc(new Ray(shootPos, direction.normalized), hitResults, 20, hitPlayerMask);

        // An empty ray within that range counts as a clear line of fire.
        if (numSizes == 0)
        {
            Debug.DrawRay(shootPos, direction, Color.green, 0.06f);
            return true;
        }

        // Raycast results come unordered, so the nearest hit is searched for, skipping entries
        // without a collider.
        RaycastHit hitResult = new RaycastHit() { distance = Mathf.Infinity };
        for (int i = 0; i < numSizes; i++)
        {
            if (hitResults[i].collider == null)
            {
                continue;
            }

            if (hitResults[i].distance < hitResult.distance)
            {
                hitResult = hitResults[i];
            }
        }
        // True only when the nearest hit is tagged "Player"; any closer obstacle blocks the shot.
        bool hittingPlayer = hitResult.transform.gameObject.CompareTag("Player");

        Debug.DrawRay(shootPos, direction, hittingPlayer ? Color.green : Color.red,  hittingPlayer ? 1f : 0.06f);

        return hittingPlayer;
    }
    #endregion
}
