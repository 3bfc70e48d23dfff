using System;

/// <summary>
/// Which attack of a weapon is used (primary fire, the tertiary/alternative fire) or none (no attack input).
/// </summary>
[Serializable]
public enum AttackType
{
    None,
    Primary,
    Tertiary
}
