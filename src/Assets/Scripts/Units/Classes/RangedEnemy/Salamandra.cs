/*
 * Runs an enemy that chases for random stretches and either attacks in melee or fires from one of
 * two side shoot points. The chase state takes the chaseTime range and chaseInterruptChance, and
 * the precise ranged attack takes both shoot points and rangedChance. GetShootPosition picks the
 * left or right point from IsFlippingToAttack.
 */
using UnityEngine;

public class Salamandra : UnitEnemy
{
    #region ValuesRegion
    [Space(10)]
    [Header("Настройки Salamandra")]
    [Tooltip("Первый элемент для позиции стрельбы влево, второй вправо")]
    public Transform[] shootPositions = new Transform[2];
    [MinMaxRange(0, 10)]
    [Tooltip("Время случайного прерывания состояния преследования, от и до, сек.")]
    public RangedFloat chaseTime;
    [Range(0, 100)]
    [Tooltip("Вероятность случайного прерывания состояния преследования, %")]
    public int chaseInterruptChance;
    [Range(0, 100)]
    [Tooltip("Вероятность стрельбы, %")]
    public int rangedChance;

    #endregion

    #region StateRegion
    UnitState idle;
    UnitState chase;
    UnitState melee;
    UnitState ranged;
    UnitState hit;

    /// <summary>
    /// Unlike a ChangeState call, idle is made current here by assigning currentState and calling
    /// Start, and the states are not passed to AddStatesToDic. Ranged is reachable only from chase,
    /// melee and itself, and endGame links back to idle.
    /// </summary>
    protected override void InitStates()
    {
        idle = new CommonIdleState(this);
        chase = new CommonInterruptedChase(this, chaseTime, chaseInterruptChance);
        melee = new CommonMeleeAttack(this);
        ranged = new CommonPreciseRangedAttack(this, shootPositions, rangedChance);
        hit = new CommonHit(this);
        death = new CommonDeath(this);
        endGame = new CommonIdleState(this);

        // ---------------------------------------------------------------- Линки

        idle.AddLinks(new UnitState[] { chase, idle });
        chase.AddLinks(new UnitState[] { melee, ranged, idle });
        melee.AddLinks(new UnitState[] { ranged, chase, idle });
        ranged.AddLinks(new UnitState[] { chase, ranged, idle });

        // After a hit reaction the unit can only resume chase or idle, not attack directly.
        hit.AddLinks(new UnitState[] { chase, idle });

        death.AddLinks();
        endGame.AddLinks(new UnitState[] { idle });
        //---------------------------------------------------------------

        currentState = idle;
        currentState.Start();
        base.InitStates();
    }
    #endregion

    #region VisualizeFunc
    protected override void DisplayDamage()
    {
        if (isDead)
        {
            return;
        }
        VisualizeHit();
        // A successful RandomHelper.Dice roll on hitAnimationChance interrupts the current state
        // with hit.
        if (RandomHelper.Dice(hitAnimationChance))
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
    /// Index 0 is used when IsFlippingToAttack is true and index 1 otherwise, so shootPositions
    /// needs both entries in the tooltip's order.
    /// </summary>
    public override Vector3 GetShootPosition()
    {
        return shootPositions[IsFlippingToAttack() ? 0 : 1].position;
    }
    #endregion
}
