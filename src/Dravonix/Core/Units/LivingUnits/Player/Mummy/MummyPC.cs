/*
 * Plays an intro with the mummy seated, then a stand-up animation, and afterwards allows only idle
 * and movement. It never shoots, is never in danger mode and starts at half its health limit.
 */
using UnityEngine;

public class MummyPC : UnitPlayer
{
    public float cutSceneTime = 2f;
    private UnitState moveState;
    private UnitState chairState;
    private UnitState standUpState;
    private float cutSceneEndTime;

    protected override void InitStates()
    {
        chairState = new CommonPCAnimState(this, AnimationStateName.Special, Direction8.DownRight, IsIntroCompleted, false);
        standUpState = new CommonPCAnimState(this, AnimationStateName.Roll, Direction8.DownRight, null, true);
        idleState = new IdlePlayer(this);
        moveState = new MovePlayer(this);
        deathState = new DiePlayer(this);

        chairState.AddLinks(standUpState);
        standUpState.AddLinks(idleState);
        idleState.AddLinks(moveState);
        moveState.AddLinks(idleState);

        FaceDirection = Direction8.Right;
        AddStatesToDic(chairState, standUpState, idleState, moveState, deathState);
        ChangeState(chairState);

        cutSceneEndTime = Time.time + cutSceneTime;

        playerStatsManager.SetIniHealth(playerStatsManager.healthLimit.Value * 0.5f);
    }

    public override bool IsInDangerMode => false;
    /// <summary>
    /// The intro counts as done once cutSceneTime has passed since InitStates or when spell 1 is
    /// pressed. With the default 2 s, that is at most 2 s after start.
    /// </summary>
    public bool IsIntroCompleted() => Time.time >= cutSceneEndTime || input.spell == 1;

    public override void SetIdleState()
    {
        ChangeState(idleState);
    }

    protected override void CheckShooting()
    {
    }
}
