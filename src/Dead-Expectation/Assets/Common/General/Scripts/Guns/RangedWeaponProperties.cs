/*
 * Serializable projectile kinds for ranged weapons; Bullet is zero and the default.
 */
using System;

[Serializable]
public enum RangedWeaponProjectileType
{
    Bullet,
    Plasma,
    Electricity,
    Laser,
    Rocket,
    Fire,
    Acid,
    Freeze,
    Antimatter,
    BlackHole,
    DeepThroat
}
