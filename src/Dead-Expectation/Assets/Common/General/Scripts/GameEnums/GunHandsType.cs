/*
 * Serializable hands needed for a gun: two, one, or none.
 */
using System;

[Serializable]
public enum GunHandsType
{
    TwoHanded,
    OneHanded,
    HandsFree
}
