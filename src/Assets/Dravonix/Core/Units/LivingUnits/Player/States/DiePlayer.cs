/*
 * Start stops the player and his weapon, turns on the dead collider and plays the death animation.
 * It then raises the die events at once, or waits for the end of the animation. That end can come
 * from the track's Complete callback or from the "OnDieEnd" animation event. dieEventsInvoked,
 * reset on each Start, makes sure the events go out only once.
 */
using Spine;
using UnityEngine;

/// <summary>
/// The player dies: death animation, dead body collider; OnDie goes out at once, or at the end of the
/// animation when a delayed death screen follows (parasites, madness, resurrection).
/// </summary>
public class DiePlayer : UnitState
{
    private readonly UnitPlayer player;
    private DeathReasons reasonDeath;
    private bool dieEventsInvoked;

    public DiePlayer(UnitPlayer player)
    {
        this.player = player;
        changerState = player;
    }

    public override void Start()
    {
        dieEventsInvoked = false;
        // The reason is cached here, and OnDieEnd and IsDelayedDeathScreen read this copy.
        reasonDeath = player.playerStatsManager.reasonDeath.reason;

        player.moveHandler.SetVelocity(Vector2.zero);
        player.body.velocity = Vector3.zero;
        player.rangedWeapon?.ForceStopShooting();
        player.rangedWeapon?.ForceStopReloading();

        if (player.deadCollider != null)
        {
            player.deadCollider.SetActive(true);
        }

        TrackEntry track = player.SetAnimationMainState(AnimationStateName.Death);

        if (!IsDelayedDeathScreen())
        {
            InvokeDieEvents();
        }
        else if (track != null)
        {
            track.Complete += t => OnDieEnd();
        }
        else
        {
            // There is no animation track to wait on, so the ending runs at once.
            OnDieEnd();
        }
    }

    public override void Update()
    {
        player.moveHandler.SetVelocity(Vector2.zero);
    }

    public override void SetAnimEvent(string eventName)
    {
        if (eventName == "OnDieEnd")
        {
            OnDieEnd();
        }
    }

    private void OnDieEnd()
    {
        player.body.velocity = Vector3.zero;
        if (dieEventsInvoked)
        {
            return;
        }

        // The flag is set before the parasite show, so a second end signal returns early instead
        // of starting it again. player.InvokeOnDieEvents is handed over as its callback.
        if (reasonDeath == DeathReasons.Parasite)
        {
            dieEventsInvoked = true;
            player.ShowParasitesEscapingOnDeath(player.InvokeOnDieEvents);
        }
        else
        {
            InvokeDieEvents();
        }
    }

    private void InvokeDieEvents()
    {
        if (dieEventsInvoked)
        {
            return;
        }
        dieEventsInvoked = true;
        player.InvokeOnDieEvents();
    }

    private bool IsDelayedDeathScreen()
    {
        // Mental deaths and resurrection also wait for the animation, but skip the parasite show.
        return reasonDeath == DeathReasons.Parasite || reasonDeath == DeathReasons.Mental || player.IsResurrecting;
    }
}
