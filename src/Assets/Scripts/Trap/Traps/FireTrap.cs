/*
 * A fire trap that ignites on its first Run while idle: it fires the Activate trigger, plays a
 * fire sound and marks itself showing. It calls the base Run only when the player isn't
 * invulnerable. When a checked collider exits while the fire shows, Stop is triggered. The
 * animation helper's deactivate callback clears both flags so the next Run can ignite again.
 */
using UnityEngine;

public class FireTrap : Trap
{
    [Tooltip("Звук огня")]
    public AudioClip[] fireSounds;

    private bool isShowing, isHiding;

    private UnitSFX sfx;
    private Sounds.AudioSourceObject loopingSound;

    protected override void Start()
    {
        base.Start();
        sfx = GetComponent<UnitSFX>();
        animHelper.onDeactivate += () => 
        {        
            isHiding = false;
            isShowing = false;
        };
    }

    /// <summary>
    /// Replaces the base animation with nothing; the fire is driven by its own animator triggers.
    /// </summary>
    protected override void PlayAnimation() { }

    protected override void Run()
    {
        // Ignites even against an invulnerable player; only the base Run is held back.
        if (!isShowing && !isHiding)
        {
            Burn();
            if (IsPlayerInvulnerable()) { return; }
            base.Run();
        }
        else if(!IsPlayerInvulnerable())
        {
            base.Run();
        }
    }

    protected override void OnTriggerExit(Collider collider)
    {
        if (!CheckCollider(collider)) return;

        // Triggers Stop only once per burn, while the fire shows and is not already hiding.
        if (!isHiding && isShowing)
        {
            Extinguish();
        }
        base.OnTriggerExit(collider);
    }

    private void Burn()
    {
        animator.SetTrigger("Activate");
        isShowing = true;
        sfx.PlaySound(fireSounds, Sounds.PlaybackType.Single, Sounds.AudioType.SFX);
    }

    private void Extinguish()
    {
        animator.SetTrigger("Stop");
        isHiding = true;
    }
}
