/*
 * Emerging state: plays the onlyStart animation once with the hit sound, refreshes the trap's
 * currentHealth from its Health stat total, and asks for the next state only after the animation
 * completes.
 */
using UnityEngine;

public class TentacleTrapShow : UnitState
{
    private TentacleTrap enemy;
    private bool isActivated;
    private bool isActivating;
    public override bool isCanTransition
    {
        get
        {
            // Entry needs the player inside and no emergence already running.
            return enemy.isPlayerWithin && !isActivating;
        }
    }

    public TentacleTrapShow(TentacleTrap enemy)
    {
        this.enemy = enemy;
        changerState = enemy;
    }

    public override void Start()
    {
        isActivated = false;
        isActivating = true;
        ShowTentacles();
        if (enemy.sfx != null)
        {
            enemy.sfx.PlaySound(Sounds.SoundClipType.Hit);
        }
        enemy.currentHealth = enemy.unitStatsManager.GetStatTotalValue(UnitStat.Health, false);
    }

    public override void Update()
    {
        if (isActivated) CheckChangeState();
    }

    public override void Finish()
    {
        // Both flags are set to their finished values here; Start sets them back.
        isActivated = true;
        isActivating = false;
    }

    void ShowTentacles()
    {
        // Complete fires when the non-looping animation ends, and the flag it sets lets Update
        // leave this state.
        enemy.skAnim.AnimationState.SetAnimation(0, "onlyStart", false).Complete += te =>
        {
            isActivated = true;
        };
    }
}
