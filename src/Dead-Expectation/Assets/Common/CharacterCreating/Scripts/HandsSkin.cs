/*
 * Serializable list of five hand skin variants, numbered 0 to 4.
 */
using System;

[Serializable]
public enum HandsSkin
{
    Astroboy,
    Black,
    Bomj,
    MIB,
    Soldier
}
