using UnityEngine;

/// <summary>
/// The player walks along the move input (speed from the stats, PlayerMoveHandler); faces the move direction,
/// or the aim while shooting (then the walk may be a back move animation).
/// </summary>
public class MovePlayer : UnitState
{
    protected readonly UnitPlayer player;
    private Direction8 lastMove;
    private Direction8 lastAim;
    private bool lastDanger;

    public MovePlayer(UnitPlayer player)
    {
        this.player = player;
        changerState = player;
    }

    public override bool isCanTransition => player.IsMoving;

    public override void Start()
    {
        player.moveHandler.SetVelocity(player.input.moveVector);
        player.SetAnimationMainState(AnimationStateName.Move);
        Remember();
    }

    public override void Update()
    {
        player.moveHandler.SetVelocity(player.input.moveVector);

        bool danger = player.IsInDangerMode;
        if (player.MoveDirection != lastMove || danger != lastDanger || (danger && player.AimDirection != lastAim))
        {
            player.UpdateBaseLayerAnimation(true);
            Remember();
        }

        CheckChangeState();
    }

    public override void Finish()
    {
        player.moveHandler.SetVelocity(Vector2.zero);
    }

    public override void SetAnimEvent(string eventName)
    {
        if (eventName == "OnStepWalk" && player.unitSfx != null)
        {
            player.unitSfx.PlaySound(Sounds.SoundClipType.Steps);
        }
    }

    private void Remember()
    {
        lastMove = player.MoveDirection;
        lastAim = player.AimDirection;
        lastDanger = player.IsInDangerMode;
    }
}
