/// <summary>
/// Logical animation of a unit; the values follow each other from 0 (animation tables are indexed by them).
/// </summary>
public enum AnimationStateName
{
    Idle,
    Move,
    BackMove,
    MoveStrafe,
    AltIdle,
    AltMove,
    Roll,
    Melee,
    ShootPrimary,
    Special,
    ThrowStart,
    ThrowAiming,
    Throw,
    Hit,
    Death
}
