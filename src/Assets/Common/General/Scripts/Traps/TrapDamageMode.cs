/// <summary>
/// When a trap deals damage: on trigger entry or on animation.
/// </summary>
public enum TrapDamageMode
{
    OnEnterTrigger,
    OnAnimation
}
