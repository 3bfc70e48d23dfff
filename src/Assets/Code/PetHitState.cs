/*
 * Plays a hit reaction once per entry and stops the agent. Update lets the state machine pick the
 * next state only after the Hit animation completes or sends "OnHitEnd".
 */
using Spine;
using UnityEngine;


public class PetHitState : UnitState
{
    UnitPet pet;
    bool isAnimActive;

    public PetHitState(UnitPet pet)
    {
        this.pet = pet;
        changerState = pet;
    }

    public override void Start()
    {
        // Ignores a repeated Start while a hit animation is still running, so a second hit does
        // not restart it.
        if (isAnimActive)
            return;
        TrackEntry te = pet.SetAnimationState(AnimationStateName.Hit, false);

        if (te != null)
            te.Complete += OnHitEnd;

        if (pet.agent.isOnNavMesh)
            pet.agent.isStopped = true;
        isAnimActive = true;

        if (pet.sfx != null) pet.sfx.PlaySound(Sounds.SoundClipType.Hit);
    }

    public override void Update()
    {
        if (isAnimActive)
            return;

        CheckChangeState();
    }

    public override void Finish()
    {
        pet.anim.SetBool("Hit", false);
        isAnimActive = false;
    }

    public override void SetAnimEvent(string eventName)
    {
        if (eventName == "OnHitEnd")
            OnHitEnd(null);
    }

    void OnHitEnd(TrackEntry t)
    {
        pet.SetAnimationState(AnimationStateName.Hit, false);
        isAnimActive = false;
    }
}
