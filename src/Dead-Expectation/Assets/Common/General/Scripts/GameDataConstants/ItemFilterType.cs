/*
 * Item filters; All = 1, so Resources ends at 13 and zero names no member.
 */
using System;

[Serializable]
public enum ItemFilterType
{
    All = 1,
    Weapons,
    Equips,
    Usable,
    WeaponParts,
    Trash,
    Rifle,
    Pistol,
    Machinegun,
    Special,
    Heavy,
    Gravitygun,
    Resources
}
