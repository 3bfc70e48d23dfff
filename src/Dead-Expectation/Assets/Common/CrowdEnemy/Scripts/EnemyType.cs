/*
 * Enemy types with power-of-two values starting at AnyType = 1; zero names no member.
 */
using System;

[Serializable]
public enum EnemyType
{
    AnyType = 1,
    Melee = 2,
    Ranged = 4,
    Flying = 8,
    Mage = 16,
    Special = 32,
    Generator = 64,
    Turret = 128
}
