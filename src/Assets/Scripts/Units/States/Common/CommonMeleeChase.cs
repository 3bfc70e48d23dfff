/*
 * Melee chase state. Start sets the first destination and starts the move animation and the chase
 * sound. Each Update while moving refreshes the destination about every 0.3 s and the facing every
 * 0.2 s. It stops for good when the player is dead, unseen or within melee reach, or when
 * ShouldStop says so. After that, every frame goes to CheckChangeState to pick the next state.
 * Finish undoes the animation, the agent, the speed and the looping sound. CommonInterruptedChase
 * only overrides ShouldStop and Start.
 */
using UnityEngine;

/// <summary>
/// The enemy runs at the player it sees until he is within melee reach; when the player aims at it,
/// it may dodge aside (dodgeChance) and run faster (dodgeSpeedMultiplier).
/// </summary>
public class CommonMeleeChase : EnemyStateBase
{
    protected readonly int dodgeChance;
    protected readonly float dodgeSpeedMultiplier;

    protected bool isMoving;
    protected float stateTime;
    private float nextDestinationTime;
    private float nextFlipTime;
    private Sounds.AudioSourceObject loopingSound;
    /// <summary>
    /// The speed boost is applied at most once per entry into the state; Finish restores the speed
    /// through ResetMovementSpeed.
    /// </summary>
    private bool isSpeedBoosted;

    private const float DestinationUpdateInterval = 0.3f;
    private const float FlipUpdateInterval = 0.2f;

    public CommonMeleeChase(UnitEnemy enemy, int dodgeChance = 100, float dodgeSpeedMultiplier = 1f) : base(enemy)
    {
        this.dodgeChance = dodgeChance;
        // Clamped to at least 0.1 so that the boost can never bring the agent's speed to zero.
        this.dodgeSpeedMultiplier = Mathf.Max(0.1f, dodgeSpeedMultiplier);
    }

    public override bool isCanTransition
    {
        // Entered only with an agent, a live player in sight and the player not yet in melee
        // reach.
        get { return enemy.agent != null && PlayerAlive && enemy.IsPlayerSeen() && !enemy.IsPlayerInMeleeRange(); }
    }

    public override void Start()
    {
        stateTime = 0;
        isMoving = true;
        isSpeedBoosted = false;
        SetDestination();

        enemy.SetAnimationState(AnimationStateName.Idle, false);
        enemy.SetAnimationState(AnimationStateName.Move, true, -2, enemy.DirectionToClosestPlayer);
        nextFlipTime = Time.time + FlipUpdateInterval;

        if (enemy.sfx != null) loopingSound = enemy.sfx.PlaySound(Sounds.SoundClipType.Chase);
    }

    public override void Update()
    {
        stateTime += Time.deltaTime;

        if (isMoving)
        {
            // Once isMoving is false only Start sets it again, so the enemy stays stopped and
            // checks its links on every later frame.
            if (!PlayerAlive || !enemy.IsPlayerSeen() || enemy.IsPlayerInMeleeRange() || ShouldStop())
            {
                isMoving = false;
                StopAgent();
            }
            else
            {
                if (Time.time >= nextDestinationTime)
                    SetDestination();

                if (Time.time >= nextFlipTime)
                {
                    nextFlipTime = Time.time + FlipUpdateInterval;
                    enemy.FlipToMovement();
                }
                // While chasing, the links are not checked; the state only leaves through the stop
                // branch above.
                return;
            }
        }

        CheckChangeState();
    }

    public override void Finish()
    {
        isMoving = false;
        enemy.SetAnimationState(AnimationStateName.Move, false);
        StopAgent();
        enemy.ResetMovementSpeed();
        if (enemy.sfx != null && loopingSound != null) enemy.sfx.StopLoopingSound(loopingSound);
        loopingSound = null;
    }

    public override void SetAnimEvent(string eventName)
    {
        if (eventName == "OnStep" && enemy.sfx != null)
            enemy.sfx.PlaySound(Sounds.SoundClipType.Steps);
    }

    /// <summary>
    /// A chase that may break off by itself answers true when it does.
    /// </summary>
    protected virtual bool ShouldStop()
    {
        return false;
    }

    private void SetDestination()
    {
        // A small random offset from RandomRange is added to the 0.3 s interval, so enemies
        // entering the chase together do not repath on the same frames.
        nextDestinationTime = Time.time + DestinationUpdateInterval + RandomRange(-0.1f, 0.1f);
        Vector3 point = enemy.GetSafeMeleePointFC(dodgeChance);
        enemy.SetDestination(point);
        // Speed is boosted only when the player aims at the enemy, and only while the agent is on
        // the NavMesh.
        if (enemy.agent.isOnNavMesh && enemy.IsAimedByPlayer() && !isSpeedBoosted)
        {
            enemy.agent.speed *= dodgeSpeedMultiplier;
            isSpeedBoosted = true;
        }
    }
}

/// <summary>
/// A chase that breaks off now and then (after a random time of chaseTime, with interruptChance) so the
/// enemy can do something else (shoot).
/// </summary>
public class CommonInterruptedChase : CommonMeleeChase
{
    private readonly RangedFloat chaseTime;
    private readonly int interruptChance;
    private float nextInterruptCheck;

    /// <summary>
    /// dodgeChance 0 and multiplier 1 mean this chase never dodges and its speed boost leaves the
    /// speed unchanged.
    /// </summary>
    public CommonInterruptedChase(UnitEnemy enemy, RangedFloat chaseTime, int interruptChance) : base(enemy, 0, 1f)
    {
        this.chaseTime = chaseTime;
        this.interruptChance = interruptChance;
    }

    public override void Start()
    {
        // First check time is drawn between the bounds; Max keeps the range valid if maxValue is
        // below minValue.
        nextInterruptCheck = RandomRange(chaseTime.minValue, Mathf.Max(chaseTime.minValue, chaseTime.maxValue));
        base.Start();
    }

    protected override bool ShouldStop()
    {
        if (stateTime < nextInterruptCheck)
            return false;

        // After each roll the next check is scheduled from the current state time: with chaseTime
        // 2 to 4, a check at 3 s and a draw of 2.5 puts the next one at 5.6 s.
        nextInterruptCheck = stateTime + RandomRange(chaseTime.minValue, Mathf.Max(chaseTime.minValue, chaseTime.maxValue)) + 0.1f;
        return Dice(interruptChance);
    }
}
