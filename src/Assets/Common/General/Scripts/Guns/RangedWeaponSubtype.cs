/*
 * Subtypes as bit flags, and as a flat enum whose value n matches flag 1 << n.
 */
using System;

[Serializable]
[Flags]
public enum RangedWeaponSubtype
{
    Rifle = 1,
    Pistol = 2,
    Machinegun = 4,
    Shotgun = 8,
    Heavy = 16
}

[Serializable]
public enum RangedWeaponSubtypeFlat
{
    Rifle = 0,
    Pistol = 1,
    Machinegun = 2,
    Shotgun = 3,
    Heavy = 4
}
