using System;

/// <summary>
/// Why a unit died. The first values follow DamageType (ReasonDeath(DamageType) casts one into the other).
/// </summary>
[Serializable]
public enum DeathReasons
{
    Wounds = DamageType.Physical,
    Acid = DamageType.Acid,
    Fire = DamageType.Fire,
    Poison = DamageType.Poison,
    Mental = DamageType.Mental,
    Electrical = DamageType.Electrical,
    Ice = DamageType.Ice,
    Oxygen = DamageType.Oxygen,
    Bio = DamageType.Bio,
    Radiation = DamageType.Radiation,
    Parasite = 100
}
