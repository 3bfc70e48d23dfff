/*
 * Keeps the player still by zeroing velocity on Start and on every Update. The state is allowed
 * whenever the player is not moving.
 */
using UnityEngine;

/// <summary>
/// The player stands: no move input. Faces the aim while in danger mode (shooting).
/// </summary>
public class IdlePlayer : UnitState
{
    protected readonly UnitPlayer player;
    private Direction8 lastFace;

    public IdlePlayer(UnitPlayer player)
    {
        this.player = player;
        changerState = player;
    }

    public override bool isCanTransition => !player.IsMoving;

    public override void Start()
    {
        player.moveHandler.SetVelocity(Vector2.zero);
        player.SetAnimationMainState(AnimationStateName.Idle);
        lastFace = player.FaceDirection;
    }

    public override void Update()
    {
        player.moveHandler.SetVelocity(Vector2.zero);

        // In danger mode the facing is refreshed only when the aim differs from the last stored
        // facing.
        if (player.IsInDangerMode && player.AimDirection != Direction8.None && player.AimDirection != lastFace)
        {
            player.UpdateBaseLayerAnimation(true);
            lastFace = player.FaceDirection;
        }

        CheckChangeState();
    }
}
