/*
 * Witch version of ThrowState: it stores the throw settings and the Witch as state changer itself,
 * and each Update runs the base logic before setting the tattoo to the throw color.
 */
using UnityEngine;

public class WitchThrowState : ThrowState
{
    public WitchThrowState(Witch player, float throwRange, float energyCost, bool aimMode = false, string trigger = "GrenadeStart") : base(player, throwRange, energyCost, aimMode, trigger)
    {
        this.player = player;
        this.witch = player;
        this.throwRange = throwRange;
        this.energyCost = energyCost;
        this.aimMode = aimMode;
        this.throwTrigger = trigger;
        this.changerState = player;
    }

    private Witch witch;

    public override void Update()
    {
        base.Update();
        witch.tatooController.SetColor(witch.throwTatooColor);
    }
}
