/*
 * Plays the pet's Special animation as a spawn and lets the state machine move on once it
 * completes. If no animation track is returned, isSpawning stays false and the next Update changes
 * state at once.
 */
using Spine;


public class PetSpawnState : UnitState
{
    readonly UnitPet pet;
    bool isSpawning;

    public PetSpawnState(UnitPet pet)
    {
        this.pet = pet;
        changerState = pet;
    }

    public override void Start()
    {
        TrackEntry t = pet.SetAnimationState(AnimationStateName.Special, true);

        if (t != null)
            t.Complete += OnSpawnEnd;

        isSpawning = t != null;
    }

    public override void Update()
    {
        if (!isSpawning)
            CheckChangeState();
    }

    void OnSpawnEnd(TrackEntry t)
    {
        SetAnimation(false);
        isSpawning = false;
        Update();
    }

    public override void Finish()
    {
        SetAnimation(false);
        isSpawning = false;
    }

    void SetAnimation(bool active)
    {
        pet.SetAnimationState(AnimationStateName.Special, active);
    }
}
