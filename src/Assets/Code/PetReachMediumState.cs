/*
 * Brings a pet next to its MediumPC owner by moving the transform directly, with the NavMeshAgent
 * disabled, instead of pathfinding. If the owner is not a MediumPC, or the pet is already within 3
 * units of the target point, it does not move. In that case Update hands straight back to the
 * state machine.
 */
using UnityEngine;


public class PetReachMediumState : UnitState
{
    readonly UnitPet pet;
    Vector3 startPoint;
    Vector3 destPoint;
    bool isMoving;
    float time;
    const float RemainingPathThreshold = 0.1f;
    const float ArrivalTime = 1f;

    public PetReachMediumState(UnitPet pet)
    {
        this.pet = pet;
        changerState = pet;
    }

    public override bool isCanTransition
    {
        get
        {
            return true;
        }
    }

    public override void Start()
    {
        isMoving = false;

        if (!(pet.owner is MediumPC player))
        {
            Debug.LogError("Owner must be medium!");
            return;
        }

        startPoint = pet.transform.position;
        destPoint = player.GetPointNearMedium(player.LastSpawnedPetPosition);

        if ((pet.Center - destPoint).magnitude <= 3f)
            return;

        time = 0f;
        pet.SetAnimationState(AnimationStateName.Move, true);
        pet.agent.enabled = false;

        isMoving = true;
    }

    public override void Update()
    {
        if (isMoving)
        {
            time += Time.deltaTime;
            float slerpTime = time / ArrivalTime;

            // The lerp factor is eased elapsed time over ArrivalTime. Once the pet is within
            // RemainingPathThreshold it is snapped onto destPoint.
            pet.transform.position = Vector3.Lerp(pet.transform.position, destPoint, AnimHelper.EaseInOutSine(slerpTime));

            if (Vector3.Distance(pet.transform.position, destPoint) < RemainingPathThreshold)
            {
                pet.transform.position = destPoint;
                isMoving = false;
            }
        }

        if (isMoving)
            pet.FlipToMovement();
        else
            CheckChangeState();
    }

    public override void Finish()
    {
        isMoving = false;
        // Re-enables the agent disabled in Start, including when Start returned early without
        // disabling it.
        pet.agent.enabled = true;
        pet.SetAnimationState(AnimationStateName.Move, false);
    }
}
