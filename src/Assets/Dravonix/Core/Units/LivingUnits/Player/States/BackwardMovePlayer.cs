/*
 * Runs the player's backward walk as a unit state. Start turns the backwardsMove flag on, sets
 * velocity from input and starts the move animation. Update keeps applying input velocity and
 * hands over to CheckChangeState once the backward condition fails. Finish clears the flag and
 * zeroes velocity, so the next state starts from rest.
 */
using UnityEngine;

/// <summary>
/// The player walks away from where he faces while shooting (back move animation); it lasts while that holds.
/// </summary>
public class BackwardMovePlayer : UnitState
{
    private readonly UnitPlayer player;
    private readonly IBackwardsMove backwardsMove;
    private Direction8 lastMove;
    private Direction8 lastFace;

    public BackwardMovePlayer(UnitPlayer player, IBackwardsMove backwardsMove)
    {
        this.player = player;
        this.backwardsMove = backwardsMove;
        changerState = player;
    }

    public override bool isCanTransition => IsMovingBackwards;

    /// <summary>
    /// Backward means moving in danger mode with an aim set, where AngleHelper.IsNearby finds the
    /// aim not near the move direction.
    /// </summary>
    private bool IsMovingBackwards =>
        player.IsMoving && player.IsInDangerMode &&
        player.AimDirection != Direction8.None &&
        !AngleHelper.IsNearby(player.AimDirection, player.MoveDirection);

    public override void Start()
    {
        backwardsMove.isBackwardsMove = true;
        player.moveHandler.SetVelocity(player.input.moveVector);
        player.SetAnimationMainState(AnimationStateName.Move);
        lastMove = player.MoveDirection;
        lastFace = player.FaceDirection;
    }

    public override void Update()
    {
        player.moveHandler.SetVelocity(player.input.moveVector);

        if (!IsMovingBackwards)
        {
            CheckChangeState();
            return;
        }

        // The base animation is rebuilt only when the move or aim direction changes, not every
        // frame.
        if (player.MoveDirection != lastMove || player.AimDirection != lastFace)
        {
            player.UpdateBaseLayerAnimation(true);
            lastMove = player.MoveDirection;
            lastFace = player.FaceDirection;
        }
    }

    public override void Finish()
    {
        backwardsMove.isBackwardsMove = false;
        player.moveHandler.SetVelocity(Vector2.zero);
    }

    public override void SetAnimEvent(string eventName)
    {
        if (eventName == "OnStepWalk" && player.unitSfx != null)
        {
            player.unitSfx.PlaySound(Sounds.SoundClipType.Steps);
        }
    }
}
