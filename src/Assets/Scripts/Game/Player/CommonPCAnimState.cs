using System;
using Spine;
using UnityEngine;

public class CommonPCAnimState : UnitState {
    private readonly UnitPlayer     player;
    private readonly AnimationStateName anim;
    private readonly Direction8      faceDir;
    private readonly Func<bool>     checkComplete;
    private readonly bool           exitOnLoop;
    // bool that is used when the player leaves the Animation early using the exitOnLoop.
    private bool completeFromAnim;

    public override bool isCanTransition => true;

    /// <summary>
    /// base state that is used for general level transition animations
    /// </summary>
    /// <param name="player"></param>
    /// <param name="anim"></param>
    /// <param name="faceDir"></param>
    /// <param name="checkComplete"></param>
    /// <param name="exitOnLoop"></param>
    public CommonPCAnimState(UnitPlayer player, AnimationStateName anim, Direction8 faceDir, Func<bool> checkComplete, bool exitOnLoop = false)
    {
        this.player        = player;
        changerState       = player;
        this.anim          = anim;
        this.faceDir       = faceDir;
        this.checkComplete = checkComplete;
        this.exitOnLoop    = exitOnLoop;
    }

    public override void Start() {
        player.SetFaceDirection(faceDir);
        TrackEntry entry = player.SetAnimationMainState(anim);
        completeFromAnim = false;
        // With exitOnLoop, the first Complete event of the track entry ends the state, which for a
        // looping Spine animation is the end of its first loop.
        if (exitOnLoop && entry != null) {
            entry.Complete +=  (track) =>
                               {
                                   completeFromAnim = true;
                               };
        }
        // The timer and flag are reset on every Start, so a reused state instance gets the full
        // timeout again.
        time                = 0;
        battleScreenShown   = false;
        UIBattleScreen battleScreen = UIBattleScreen.inst;
        if (battleScreen.isShow) {
            battleScreenShown = true;
        }else {
            // Removing before adding keeps the handler subscribed only once, even if Start runs
            // again before Finish.
            battleScreen.onShow -= SetBattleScreenIsShown;
            battleScreen.onShow += SetBattleScreenIsShown;
        }
    }

    private void SetBattleScreenIsShown() {
        battleScreenShown = true;
    }

    public override void Finish() {
        UIBattleScreen battleScreen = UIBattleScreen.inst;
        if (battleScreen != null) {
            battleScreen.onShow -= SetBattleScreenIsShown;
        }
    }

    // floating point that is set to the amount of time the player should take to transition states.
    private const float MaxCompleteTime = 5f;
    // floating point that is set to the amount of time the player has been transitioning states.
    private       float time;
    // bool that is used to avoid infinite animation loop.
    private bool battleScreenShown;
    /// <summary>
    /// The 5-second timeout only counts while the battle screen is shown. Until then the state
    /// waits on the animation or checkComplete alone.
    /// </summary>
    public override void Update() {
        if (battleScreenShown) {
            time += Time.deltaTime;
            if (time >= MaxCompleteTime) {
                Debug.LogError($"Amnimation '{anim}' didn't complete in time. Resetting state");
                completeFromAnim = true;
            }
        }

        // && binds tighter than ||, so checkComplete is consulted only when the animation has not
        // already ended the state. With a null checkComplete, only the animation or the timeout
        // can finish it.
        if (completeFromAnim || checkComplete != null && checkComplete()) {
            CheckChangeState();
        }
    }
}
