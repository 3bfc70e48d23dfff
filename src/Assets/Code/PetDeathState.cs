/*
 * Plays a pet's death, then leaves its body inert. Start stops damage intake and movement and
 * starts a random death animation. OnDeathEnd is reached by the "OnDieEnd" animation event or by a
 * ten-second fallback, and it disables animation, collision and the agent.
 */
using System.Collections;
using UnityEngine;


public class PetDeathState : UnitState
{
    readonly UnitPet pet;

    public PetDeathState(UnitPet pet)
    {
        this.pet = pet;
        changerState = pet;
    }

    public override void Start()
    {
        pet.damageReciever.enabled = false;
        if (pet.agent.isOnNavMesh)
            pet.agent.isStopped = true;
        // Picks which death animation variant to play, passed to SetAnimationState as the variant
        // id.
        int randomAnimID = pet.stateRandom.Range(0, pet.deathAnimationsCount);

        pet.SetAnimationState(AnimationStateName.Idle, false);
        pet.SetAnimationState(AnimationStateName.Death, true, randomAnimID);

        pet.StartCoroutine(DeathTimer());
        if (pet.sfx != null) pet.sfx.PlaySound(Sounds.SoundClipType.Die);
    }

    public override void SetAnimEvent(string eventName)
    {
        switch (eventName)
        {
            case "OnFirstDieFrame":
                {
                    pet.FlipToAttackDirection();
                    break;
                }
            case "OnDieEnd":
                {
                    pet.lastAnimationFramePlayed = true;
                    OnDeathEnd();
                    break;
                }
        }
    }

    public override void OnDeathEnd()
    {
        if (pet.anim != null)
        {
            pet.anim.StopPlayback();
            pet.anim.enabled = false;
        }

        if (pet.obstacleCollider != null)
            pet.obstacleCollider.enabled = false;

        pet.agent.enabled = false;

        pet.SetDeadBodyLayer();

        // DeathTimer checks this flag, so once death has ended through the animation event the
        // fallback does nothing.
        pet.diedCompletely = true;

        pet.OnDieEndActions();
    }


    IEnumerator DeathTimer()
    {
        yield return new WaitForSeconds(10f);
        if (!pet.diedCompletely)
            OnDeathEnd();
    }
}
