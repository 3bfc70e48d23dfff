/*
 * Idle behaviour for a pet. On each Start it either wanders to a random point in the current room,
 * with a 40% chance, or stands with the idle animation, and a looping idle sound plays until
 * Finish. A wander ends on arrival, when the pet is stuck, or after two seconds; standing ends
 * after the same two seconds. Either way the state machine is then asked for a new state.
 */
using Spine;
using UnityEngine;


public class PetIdleState : UnitState
{
    readonly UnitPet pet;

    bool isWalking;
    readonly int chanceToEnter; // the value from 1 to 100
    float movementTime;
    SpeedMeasurer speedMeasurer;

    const float TimeOfIdleWalk = 2f;
    const float RemainingPathThreshold = 0.15f;
    const float SpeedMesThreshold = 0.3f;

    Sounds.AudioSourceObject loopingSound;

    public PetIdleState(UnitPet pet, int chanceToEnter = -1)
    {
        this.pet = pet;
        changerState = this.pet;

        // Clamped to -1..100, so for example 150 becomes 100. The value -1 switches
        // isCanTransition to the enemy-sight check.
        this.chanceToEnter = Mathf.Clamp(chanceToEnter, -1, 100);
        speedMeasurer = new SpeedMeasurer();
    }

    public override bool isCanTransition
    {
        get
        {
            if (chanceToEnter == -1)
                return !pet.SeesEnemies;

            // With an explicit chance the idle state can be entered even while enemies are seen.
            return pet.stateRandom.Dice(chanceToEnter);
        }
    }

    public override void Start()
    {
        movementTime = 0;
        if (pet.stateRandom.Dice(40))
            PerformIdleWalk();
        else
            StopAndPlayAnimation();
            
        if (pet.sfx != null) loopingSound = pet.sfx.PlaySound(Sounds.SoundClipType.Idle);
    }

    void StopAndPlayAnimation()
    {
        pet.SetAnimationState(AnimationStateName.Move, false);
        if (pet.agent.isOnNavMesh)
            pet.agent.isStopped = true;

        TrackEntry t = pet.SetAnimationState(AnimationStateName.Idle, true);

        if (t != null)
        {
            t.Complete += OnIdleEnd;
        }
    }

    void PerformIdleWalk()
    {
        SetDestination();
        pet.SetAnimationState(AnimationStateName.Idle, false);
        pet.SetAnimationState(AnimationStateName.Move, true);
        isWalking = true;
    }

    public override void Update()
    {
        if (isWalking)
        {
            pet.FlipToMovement();

            // Ends the walk on arrival, or when stuck, or after TimeOfIdleWalk seconds. Stuck
            // means more than SpeedMesThreshold of path is left but the measurer reports no
            // movement.
            if (IsAtDestination() ||
                (pet.agent.isOnNavMesh && pet.agent.remainingDistance > SpeedMesThreshold && speedMeasurer.IsStopped(pet.transform.position)) ||
                StateTimer())
            {
                isWalking = false;

                if (pet.agent.isOnNavMesh)
                    pet.agent.isStopped = true;

                CheckChangeState();
            }
        }
        else
        {
            // movementTime accumulates from the reset in Start, so standing idle also lasts just
            // over two seconds.
            if (StateTimer())
            {
                CheckChangeState();
            }
        }
    }

    public override void Finish()
    {
        pet.SetAnimationState(AnimationStateName.Idle, false);
        pet.SetAnimationState(AnimationStateName.Move, false);

        if (pet.agent.isOnNavMesh)
            pet.agent.isStopped = true;
        isWalking = false;

        if (pet.sfx != null) pet.sfx.StopLoopingSound(loopingSound);
    }

    public override void SetAnimEvent(string eventName)
    {
        if (eventName == "OnIdleEnd")
            OnIdleEnd(null);
    }

    void OnIdleEnd(TrackEntry t)
    {
        pet.SetAnimationState(AnimationStateName.Idle, false);
        if (pet.agent.isOnNavMesh)
            pet.agent.isStopped = true;
    }

    bool IsAtDestination()
    {
        if (!pet.agent.isOnNavMesh)
            return false;

        if (pet.agent.pathPending)
            return false;

        return pet.agent.remainingDistance < RemainingPathThreshold;
    }

    bool StateTimer()
    {
        // Adds this frame's time and returns true once more than two seconds have passed since
        // Start reset it.
        movementTime += Time.deltaTime;
        return movementTime > TimeOfIdleWalk;
    }

    void SetDestination()
    {
        // A wander destination is chosen only when the current location is a Room and the agent is
        // on the NavMesh.
        if (ZoneManager.Instance.actualLocation is Room currentRoom)
        {
            if (pet.agent.isOnNavMesh)
                pet.SetDestination(currentRoom.GetRandomPointWC_TR(pet.transform.position, pet.stateRandom));
            speedMeasurer.Reset();
            speedMeasurer.Pause();
        }
    }
}
