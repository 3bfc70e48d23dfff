/// <summary>
/// Kinds of special effects; None is zero, so it is the default value.
/// </summary>
public enum SpecialEffectType
{
    None,
    Damage,
    ModifyStat,
    Invisibility,
    Invulnerability,
    SafeRoomTeleport,
    Resurrection,
    Stun,
    Push,
    Bleeding,
    Freeze,
    OpenMap
}
