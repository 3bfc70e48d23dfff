using System;

/// <summary>
/// Kind of damage. Same order as the resist stats of UnitStat (PhysicalResist...RadiationResist)
/// and as DeathReasons (ReasonDeath casts a DamageType to DeathReasons).
/// </summary>
[Serializable]
public enum DamageType
{
    None = -1,
    Physical = 0,
    Acid = 1,
    Fire = 2,
    Poison = 3,
    Mental = 4,
    Electrical = 5,
    Ice = 6,
    Oxygen = 7,
    Bio = 8,
    Radiation = 9
}
