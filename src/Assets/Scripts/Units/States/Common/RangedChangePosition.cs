/*
 * The enemy runs to the point given by GetDestination when it sees a living player and has an
 * agent and a room. RangedChangePosition uses a shooting point; RangedTakeCover uses a cover point
 * and is entered only while the player aims at or attacks the enemy. Update ends the run on the
 * time limit, when the enemy is stuck, on arrival or when the player dies, and after that asks the
 * links to take over. Finish stops the agent and restores the movement speed.
 */
using UnityEngine;

/// <summary>
/// The enemy runs to a new place to shoot from (a free sector around the player, near a cover), for at most
/// maxRunningTime seconds.
/// </summary>
public class RangedChangePosition : EnemyStateBase
{
    protected readonly float maxRunningTime;
    protected readonly int chance;

    private bool isMoving;
    private float runTime;
    private float stuckTime;
    private float nextFlipTime;

    private const float DefaultRunningTime = 3f;
    private const float MinVelocity = 0.1f;
    private const float MaxStuckTime = 0.5f;
    private const float FlipUpdateInterval = 0.2f;

    public RangedChangePosition(UnitEnemy enemy, float maxRunningTime, int chance) : base(enemy)
    {
        // A time of 0 or less means the 3 s default.
        this.maxRunningTime = maxRunningTime > 0 ? maxRunningTime : DefaultRunningTime;
        this.chance = chance;
    }

    public override bool isCanTransition
    {
        get { return enemy.agent != null && enemy.ParentRoom != null && PlayerAlive && enemy.IsPlayerSeen() && Dice(chance); }
    }

    public override void Start()
    {
        runTime = 0;
        stuckTime = 0;
        isMoving = true;

        enemy.SetDestination(GetDestination());
        enemy.SetAnimationState(AnimationStateName.Idle, false);
        enemy.SetAnimationState(AnimationStateName.Move, true, -2, enemy.MoveDirection8);
        nextFlipTime = Time.time + FlipUpdateInterval;
    }

    public override void Update()
    {
        if (isMoving)
        {
            runTime += Time.deltaTime;
            // Stuck time grows only while the agent moves slower than 0.1 and resets on any faster
            // frame, so it takes 0.5 s of continuous standing still to end the run.
            if (enemy.agent.velocity.magnitude < MinVelocity) stuckTime += Time.deltaTime;
            else stuckTime = 0;

            if (Time.time >= nextFlipTime)
            {
                // The facing follows the movement only every 0.2 s, not on every frame.
                nextFlipTime = Time.time + FlipUpdateInterval;
                enemy.FlipToMovement();
            }

            if (runTime >= maxRunningTime || stuckTime >= MaxStuckTime || AgentArrived() || !PlayerAlive)
            {
                isMoving = false;
                StopAgent();
                enemy.SetAnimationState(AnimationStateName.Move, false);
            }
            return;
        }
        CheckChangeState();
    }

    public override void Finish()
    {
        isMoving = false;
        enemy.SetAnimationState(AnimationStateName.Move, false);
        StopAgent();
        enemy.ResetMovementSpeed();
    }

    public override void SetAnimEvent(string eventName)
    {
        if (eventName == "OnStep" && enemy.sfx != null)
            enemy.sfx.PlaySound(Sounds.SoundClipType.Steps);
    }

    protected virtual Vector3 GetDestination()
    {
        return enemy.GetShootingPoint(out bool found, out int sector);
    }
}

/// <summary>
/// The enemy the player aims at (or shoots at) runs behind a cover of the room.
/// </summary>
public class RangedTakeCover : RangedChangePosition
{
    public RangedTakeCover(UnitEnemy enemy, float maxRunningTime, int chance) : base(enemy, maxRunningTime, chance)
    {
    }

    public override bool isCanTransition
    {
        get
        {
            return enemy.agent != null && enemy.ParentRoom != null && PlayerAlive && enemy.IsPlayerSeen() &&
                   (enemy.IsAimedByPlayer() || enemy.IsAttackedByPlayer()) && Dice(chance);
        }
    }

    protected override Vector3 GetDestination()
    {
        return enemy.GetCoverPointFC(out RoomItem cover);
    }
}
