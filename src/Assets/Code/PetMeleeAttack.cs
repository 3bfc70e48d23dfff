/*
 * Melee attack state for a pet. Entry needs a dice roll against chanceToAttack, a visible enemy in
 * melee range and no attack under way. Start plays the Melee animation, and events containing
 * "Attack" play a sound and strike the last target enemy. When the animation completes,
 * isAttacking is cleared so Update can hand control back to the state machine.
 */
using Spine;
using UnityEngine;


public class PetMeleeAttack : UnitState
{
    UnitPet pet;
    int chanceToAttack; // the value from 1 to 100
    protected bool isAttacking;
    string animName;
    /// <summary>
    /// Cleared while an attack animation runs and set again when it ends or the state finishes, so
    /// isCanTransition refuses re-entry mid-swing.
    /// </summary>
    bool isCanAttack = true;

    public PetMeleeAttack(UnitPet pet, int chanceToAttack = 100, string animName = "Melee")
    {
        this.pet = pet;
        changerState = pet;
        this.chanceToAttack = chanceToAttack;
        this.animName = animName;
    }

    public override bool isCanTransition
    {
        get
        {
            return pet.stateRandom.Dice(chanceToAttack) && pet.SeesEnemies && pet.EnemyInMeleeRange && isCanAttack;
        }
    }

    public override void Start()
    {
        isAttacking = true;

        TrackEntry t = pet.SetAnimationState(AnimationStateName.Melee, true);

        if (t != null)
            t.Complete += OnAttackEnd;

        pet.FlipToAttackDirection();
        isCanAttack = false;
    }

    public override void Update()
    {
        if (!isAttacking || !pet.SeesEnemies)
            CheckChangeState();
    }

    public override void Finish()
    {
        SetAnimation(false);
        isCanAttack = true;
    }

    public override void SetAnimEvent(string eventName)
    {
        if (eventName.Contains("Attack"))
        {
            if (pet.sfx != null)
            {
                if (pet.meleeParams.attackSound != null)
                {
                    pet.sfx.PlaySound(pet.meleeParams.attackSound, Sounds.PlaybackType.Single, Sounds.AudioType.SFX);
                }
                else
                {
                    pet.sfx.PlaySound(Sounds.SoundClipType.Attack);
                }
            }

            // Damage is dealt only if the enemy is still in melee range when the event fires, so a
            // target that stepped away takes no hit.
            if (pet.EnemyInMeleeRange && pet.meleeWeapon != null)
            {
                if (pet.LastTargetEnemy != null)
                {
                    pet.meleeWeapon.AttackUnit(pet.LastTargetEnemy);
                    pet.FlipToAttackDirection();
                }
            }
        }
        else if (eventName == "OnAttackEnd")
            OnAttackEnd(null);
    }

    void OnAttackEnd(TrackEntry t)
    {
        SetAnimation(false);

        isCanAttack = true;

        isAttacking = false;
        Update();
    }

    void SetAnimation(bool active)
    {
        pet.SetAnimationState(AnimationStateName.Melee, active);
    }
}
