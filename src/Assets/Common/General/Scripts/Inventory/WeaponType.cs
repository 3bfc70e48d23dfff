/*
 * Serializable weapon families: firearm, melee, magic and bio, numbered 0 to 3.
 */
using System;

[Serializable]
public enum WeaponType
{
    Firearm,
    Melee,
    Magic,
    Bio
}
