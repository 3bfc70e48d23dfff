/*
 * The enemy waits for a random 1.5 to 3 seconds, either standing or, with a 40 percent chance,
 * walking to a random point of its room. It hands over to its links once that time is up, or as
 * soon as it sees a living player. Start picks the idle time and the mode, Update counts the time
 * and ends a walk early on arrival, and Finish stops the agent, both animations and the looping
 * idle sound. A subclass that passes canWalk false always stands.
 */
using Spine;
using UnityEngine;

/// <summary>
/// An enemy that does not see the player stands or strolls around its room; when it sees him the state
/// hands over to its links (chase, attack...). With chanceToEnter -1 it is entered whenever the player is
/// not seen, else with that chance.
/// </summary>
public class CommonIdleState : EnemyStateBase
{
    protected readonly int chanceToEnter;
    protected readonly bool canWalk;

    protected bool isWalking;
    protected float stateTime;
    protected float idleTime;

    private Sounds.AudioSourceObject loopingSound;

    private const float MinIdleTime = 1.5f;
    private const float MaxIdleTime = 3f;
    private const float WalkChance = 40;
    private const float RemainingPathThreshold = 0.15f;

    public CommonIdleState(UnitEnemy enemy, int chanceToEnter = -1) : this(enemy, chanceToEnter, true)
    {
    }

    protected CommonIdleState(UnitEnemy enemy, int chanceToEnter, bool canWalk) : base(enemy)
    {
        // Values outside -1..100 are pulled in: 150 becomes 100, and -5 becomes -1, the mode that
        // enters whenever the player is not seen.
        this.chanceToEnter = Mathf.Clamp(chanceToEnter, -1, 100);
        this.canWalk = canWalk;
    }

    public override bool isCanTransition
    {
        get
        {
            if (chanceToEnter == -1)
                return !enemy.IsPlayerSeen();
            return Dice(chanceToEnter);
        }
    }

    public override void Start()
    {
        stateTime = 0;
        idleTime = RandomRange(MinIdleTime, MaxIdleTime);

        // Walking needs a room to pick a point in and an agent to move with; a player who is
        // already seen keeps the enemy standing.
        if (canWalk && enemy.ParentRoom != null && enemy.agent != null && Dice((int)WalkChance) && !enemy.IsPlayerSeen())
            StartWalk();
        else
            Stand();

        if (enemy.sfx != null) loopingSound = enemy.sfx.PlaySound(Sounds.SoundClipType.Idle);
    }

    public override void Update()
    {
        stateTime += Time.deltaTime;

        if (enemy.IsPlayerSeen() && PlayerAlive)
        {
            CheckChangeState();
            return;
        }

        if (isWalking)
        {
            enemy.FlipToMovement();
            // A walk ends on coming within 0.15 of the goal or when the idle time runs out. After
            // an early arrival the enemy stands until stateTime reaches idleTime, and only then
            // asks the links.
            if (AgentArrived(RemainingPathThreshold) || stateTime >= idleTime)
            {
                isWalking = false;
                Stand();
            }
            return;
        }

        if (stateTime >= idleTime)
        {
            CheckChangeState();
        }
    }

    public override void Finish()
    {
        isWalking = false;
        enemy.SetAnimationState(AnimationStateName.Idle, false);
        enemy.SetAnimationState(AnimationStateName.Move, false);
        StopAgent();
        // Only the sound started at Start is stopped, and the reference is dropped so that a later
        // Finish leaves it alone.
        if (enemy.sfx != null && loopingSound != null) enemy.sfx.StopLoopingSound(loopingSound);
        loopingSound = null;
    }

    public override void SetAnimEvent(string eventName)
    {
        if (eventName == "OnStep" && enemy.sfx != null)
            enemy.sfx.PlaySound(Sounds.SoundClipType.Steps);
    }

    protected void Stand()
    {
        StopAgent();
        enemy.SetAnimationState(AnimationStateName.Move, false);
        enemy.SetAnimationState(AnimationStateName.Idle, true);
    }

    private void StartWalk()
    {
        Vector3 point = enemy.ParentRoom.GetRandomWalkablePointFC(enemy.Center, Direction2.None, 1f, 4f);
        enemy.SetDestination(point);
        enemy.SetAnimationState(AnimationStateName.Idle, false);
        enemy.SetAnimationState(AnimationStateName.Move, true);
        isWalking = true;
    }
}

/// <summary>
/// Idle of an enemy (or NPC) that never leaves its place.
/// </summary>
public class CommonIdleStandStill : CommonIdleState
{
    public CommonIdleStandStill(UnitEnemy enemy) : base(enemy, -1, false)
    {
    }
}
