/*
 * Moves a pet toward a melee point while it has an owner or sees an enemy out of melee range.
 * Start sets the first destination and picks the direction of the move animation. Update re-plans
 * the path about every half second. It stops when the enemy is in melee range, or when there is
 * neither an enemy nor an owner, and then asks the state machine for the next state. Finish
 * restores the base movement speed.
 */
using UnityEngine;


public class PetMeleeChase : UnitState
{
    protected readonly UnitPet pet;
    protected bool isMoving;
    Sounds.AudioSourceObject loopingSound;

    float lastDestSetTime;
    const float delayCalculationNavMeshPatch = 0.5f;

    float nextFlipTime;
    Vector3 dest;
    const float flipUpdateInterval = 0.5f;

    public PetMeleeChase(UnitPet pet)
    {
        this.pet = pet;
        changerState = pet;
    }

    public override bool isCanTransition
    {
        get
        {
            return pet.HasOwner || (pet.SeesEnemies && !pet.EnemyInMeleeRange);
        }
    }

    public override void Start()
    {
        SetDestination();
        isMoving = true;

        Vector3 delta = pet.agent.destination - pet.Center;
        // Doubles the vertical component before choosing one of eight directions, so a delta of
        // (1, 0.5) is treated as (1, 1), a diagonal.
        Direction8 dir = AngleHelper.Vector2Direction8(new Vector2(delta.x, delta.y * 2));
        pet.SetAnimationState(AnimationStateName.Move, true, dir: dir);

        if (pet.sfx != null) loopingSound = pet.sfx.PlaySound(Sounds.SoundClipType.Chase);
    }

    public override void Update()
    {
        if (isMoving)
        {
            if (!pet.SeesEnemies && !pet.HasOwner)
            {
                if (pet.agent.isOnNavMesh)
                    pet.agent.isStopped = true;
                isMoving = false;

                CheckChangeState();
                return;
            }

            SetDestinationTimer();

            if (pet.EnemyInMeleeRange)
            {
                if (pet.agent.isOnNavMesh)
                    pet.agent.isStopped = true;
                isMoving = false;
            }
        }

        if (!isMoving)
        {
            CheckChangeState();
            return;
        }

        if (Time.time >= nextFlipTime)
            UpdateFlip();
    }

    public override void Finish()
    {
        pet.SetAnimationState(AnimationStateName.Move, false);

        if (pet.agent.isOnNavMesh)
            pet.agent.isStopped = true;

        // Undoes the per-destination speed set in SetDestination from GetMeleePoint.
        pet.agent.speed = pet.baseStats.movementSpeed;

        if (pet.sfx != null) pet.sfx.StopLoopingSound(loopingSound);
    }

    public override void SetAnimEvent(string eventName)
    {
    }

    void SetDestinationTimer()
    {
        if (Time.time > lastDestSetTime + delayCalculationNavMeshPatch)
        {
            SetDestination();
            // Jitters the next re-plan time by up to 0.1 s either way, so re-planning happens
            // roughly every 0.4 to 0.6 s.
            lastDestSetTime = Time.time + pet.stateRandom.Float(-0.1f, 0.1f);
        }
    }

    void SetDestination()
    {
        dest = pet.GetMeleePoint(out float destinationSpeed);
        if (pet.agent.isOnNavMesh)
        {
            pet.agent.speed = destinationSpeed;
            pet.SetDestination(dest);
            pet.agent.isStopped = false;
        }
    }

    void UpdateFlip()
    {
        nextFlipTime = Time.time + flipUpdateInterval;
        pet.FlipToMovement();
    }
}
