/*
 * Rolls the player a fixed distance by moving his transform directly each frame, keeping him
 * invulnerable and taking velocity control away from the move handler until EndFlip. Start picks
 * the direction (move input, else facing, else DownRight) and derives moveTime from distance over
 * speed, with totalTime at least minTimeFlip. Update moves the player only during moveTime and
 * ends the roll at totalTime. The OnRollEnd animation event or Finish can end it sooner. EndFlip
 * sets the cooldown that isCanTransition checks.
 */
using UnityEngine;

/// <summary>
/// Dodge roll on a spell key: the player rolls DistanceFlip units at SpeedFlip (toward the move input,
/// or where he faces), invulnerable, for at least minTimeFlip seconds; then waits the dodge cooldown.
/// </summary>
public class SpellFlipPlayer : UnitState, ISpellIndex
{
    public int SpellIndex { get; set; }

    private readonly UnitPlayer player;
    private readonly IFlipProps flipProps;
    private readonly FlipPlayerShadow flipShadow;

    private bool isFlipping;
    private float elapsed;
    private float moveTime;
    private float totalTime;
    private float nextFlipTime;
    private Vector3 velocity;

    public SpellFlipPlayer(UnitPlayer player, IFlipProps flipProps, FlipPlayerShadow flipShadow)
    {
        this.player = player;
        this.flipProps = flipProps;
        this.flipShadow = flipShadow;
        changerState = player;
    }

    public override bool isCanTransition
    {
        get
        {
            // Enters only when no roll is running, the pressed spell matches this state's index,
            // and the cooldown time set by EndFlip has passed.
            return !isFlipping && SpellIndex == player.input.spell && Time.time >= nextFlipTime;
        }
    }

    private float Cooldown
    {
        get
        {
            // A missing stats manager or a negative cooldown counts as zero.
            float cd = player.playerStatsManager != null ? player.playerStatsManager.dodgeCooldown.Value : 0f;
            return Mathf.Max(0f, cd);
        }
    }

    public override void Start()
    {
        isFlipping = true;
        elapsed = 0;

        Vector2 dir = player.IsMoving && player.input.moveVector != Vector2.zero
            ? player.input.moveVector
            : AngleHelper.Direction8ToVector(player.FaceDirection == Direction8.None ? Direction8.DownRight : player.FaceDirection);
        dir = dir.normalized;

        Direction8 dir8 = AngleHelper.Vector2Direction8(dir);
        player.SetFaceDirection(dir8);

        // Clamped so a zero speed cannot divide by zero. With DistanceFlip 3 and SpeedFlip 6,
        // moveTime is 0.5; a minTimeFlip of 0.7 makes totalTime 0.7, so the player holds still for
        // the last 0.2 s.
        float speed = Mathf.Max(0.01f, flipProps.SpeedFlip);
        moveTime = flipProps.DistanceFlip / speed;
        totalTime = Mathf.Max(moveTime, flipProps.minTimeFlip);
        velocity = AngleHelper.Rotate60x(dir * speed);

        // The walk velocity is cleared and its control locked so that only Update's position steps
        // move the body during the roll.
        player.moveHandler.SetVelocity(Vector2.zero);
        player.moveHandler.canControlVelocity = false;
        player.body.velocity = Vector3.zero;

        player.SetInvulnerability(true);
        player.SetAnimationMainState(AnimationStateName.Roll);
        player.InvokeOnRollBeginEvents();
        if (SpellIndex != UnitPlayer.DodgeSpell) // the dodge key has no spell icon
        {
            player.InvokeSpellStartedEvents(SpellIndex, totalTime + Cooldown);
        }

        if (flipShadow != null)
        {
            flipShadow.StartFlip(dir8, totalTime);
        }
    }

    public override void Update()
    {
        if (isFlipping)
        {
            // the roll moves the body itself (the walk's drag would stop a pushed body at once)
            float step = Mathf.Min(Time.deltaTime, Mathf.Max(0f, moveTime - elapsed));
            elapsed += Time.deltaTime;
            player.body.velocity = Vector3.zero;
            if (step > 0f)
            {
                player.transform.position += velocity * step;
            }

            if (elapsed >= totalTime)
            {
                EndFlip();
            }
            return;
        }

        CheckChangeState();
    }

    public override void Finish()
    {
        if (isFlipping)
        {
            EndFlip();
        }
    }

    public override void SetAnimEvent(string eventName)
    {
        // The animation can end the roll early, but only once the full distance has been covered.
        if (eventName == "OnRollEnd" && elapsed >= moveTime)
        {
            EndFlip();
        }
    }

    private void EndFlip()
    {
        // Finish, Update and the animation event may all reach this, so the cleanup and cooldown
        // run only once.
        if (!isFlipping)
        {
            return;
        }
        isFlipping = false;
        nextFlipTime = Time.time + Cooldown;

        player.body.velocity = Vector3.zero;
        player.moveHandler.canControlVelocity = true;
        player.SetInvulnerability(false);
        player.InvokeOnRollEndEvents();

        if (flipShadow != null)
        {
            flipShadow.StopFlip();
        }
    }
}
