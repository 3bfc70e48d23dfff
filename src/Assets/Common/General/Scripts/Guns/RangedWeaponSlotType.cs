/*
 * Weapon slot kinds as powers of two, so several slots combine with |.
 */
using System;

[Serializable]
[Flags]
public enum RangedWeaponSlotType
{
    Main = 1,
    Barrel = 2,
    Magazine = 4,
    Sight = 8,
    Buttstock = 16,
    Additional = 32
}
