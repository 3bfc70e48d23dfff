/*
 * Unit state that sends an enemy to a random walkable point in its room and plays the move
 * animation, re-flipping the sprite every 0.2 seconds. Movement ends on arrival within 0.1, after
 * more than a second below 0.1 speed, or when the run time limit passes; from then on each Update
 * calls CheckChangeState. Finish stops the move animation, resets speed and halts the agent.
 */
using UnityEngine;

public class WanderingState : UnitState
{
    protected readonly UnitEnemy enemy;
    protected readonly float maxRunAwayTime = 3;
    protected readonly int chance = -1; // -1 для стопроцентного успеха

    protected float stuckTime;
    protected bool isMoving;

    protected float runAwayTime;
    protected float nextFlipTime;
    protected Vector3 destinationPoint; // Координаты конечной точки
    private const float flipUpdateInterval = 0.2f;

    private const float RemainingPathThreshold = 0.1f;
    private const float minVelocity = 0.1f;
    private const float maxStuckTime = 1f;

    public WanderingState(UnitEnemy enemy, float timeRunAwayLimit, int chance = -1)
    {
        this.enemy = enemy;
        this.chance = chance;
        this.changerState = enemy;
        this.maxRunAwayTime = timeRunAwayLimit;
    }

    /// <summary>
    /// A negative chance always allows entering; otherwise RandomHelper.Dice decides.
    /// </summary>
    public override bool isCanTransition => chance < 0 || RandomHelper.Dice(chance);

    public override void Start()
    {
        SetRandomDestination();

        Vector3 direction = enemy.agent.destination - enemy.Center;
        // Doubling y weights vertical movement, e.g. (1, 0.3) is classed as (1, 0.6), before
        // picking the animation side.
        Direction8 side = AngleHelper.Vector2Direction8(new Vector2(direction.x, direction.y * 2));

        enemy.SetAnimationState(AnimationStateName.Move, true, -2, side);
        nextFlipTime = Time.time + flipUpdateInterval;
        isMoving = true;
        stuckTime = 0;
    }

    public override void Update()
    {
        if (isMoving)
        {
            if (Time.time >= nextFlipTime)
            {
                UpdateFlip();
            }
            // Увеличиваем время бега в течение и при его превышении останавливаем моба
            RunAwayTimer();
            // Останавливаем моба, если достиг цели или застрял
            if (IsAtDestination || StuckTimer())
                isMoving = false;
        }
        if (!isMoving)
            CheckChangeState();
    }

    public override void Finish()
    {
        enemy.SetAnimationState(AnimationStateName.Move, false, -2);
        enemy.ResetMovementSpeed();
        if (enemy.agent.isOnNavMesh)
        {
            enemy.agent.isStopped = true;
        }
    }

    /// <summary>
    /// pathPending is checked because remainingDistance is not final while the path is still being
    /// computed.
    /// </summary>
    private bool IsAtDestination => enemy.agent.isOnNavMesh && !enemy.agent.pathPending && enemy.agent.remainingDistance <= RemainingPathThreshold;

    protected virtual void SetRandomDestination()
    {
        // Случайное направление в области комнаты
        this.destinationPoint = enemy.ParentRoom.GetRandomWalkablePointFC(enemy.Center, Direction2.None);
        enemy.SetDestination(this.destinationPoint);
        if (enemy.agent.isOnNavMesh)
        {
            enemy.agent.isStopped = false;
        }
    }

    /// <summary>
    /// runAwayTime is zeroed only when it passes the limit, not in Start, so time left over from
    /// one wander carries into the next.
    /// </summary>
    private void RunAwayTimer()
    {
        runAwayTime += Time.deltaTime;
        if (runAwayTime > maxRunAwayTime)
        {
            isMoving = false;
            runAwayTime = 0f;
        }
    }

    /// <summary>
    /// Example: at speeds under 0.1 for more than one second in a row this returns true; any faster
    /// frame resets the count.
    /// </summary>
    private bool StuckTimer()
    {
        if (enemy.agent.velocity.magnitude < minVelocity)
        {
            stuckTime += Time.deltaTime;
        }
        else
        {
            stuckTime = 0;
        }
        return stuckTime > maxStuckTime;
    }

    public override void SetAnimEvent(string eventName)
    {
        if (enemy.sfx == null)
            return;

        if (eventName == "OnStep")
            enemy.sfx.PlaySound(Sounds.SoundClipType.Steps);
    }

    private void UpdateFlip()
    {
        nextFlipTime = Time.time + flipUpdateInterval;
        enemy.FlipToMovement();
    }
}
