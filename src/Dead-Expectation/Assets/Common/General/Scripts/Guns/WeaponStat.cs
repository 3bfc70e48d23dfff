/*
 * A plain enum of six weapon stats, and a flag enum of 21 weapon properties valued 1 to 1048576
 * for use as masks.
 */
using System;

[Serializable]
public enum WeaponStat
{
    Damage,
    Range,
    FireRate,
    Accuracy,
    MagazineSize,
    ReloadTime
}

/// <summary>
/// Each value is a distinct power of two, so Damage | Accuracy = 4 + 1024 = 1028.
/// </summary>
[Flags]
[Serializable]
public enum WeaponStatType
{
    HandsType = 1,
    ReloadType = 2,
    Damage = 4,
    SpecialEffects = 8,
    ProjectileSpeed = 16,
    ProjectileAmount = 32,
    TrajectoryType = 64,
    ShotRange = 128,
    RateOfFire = 256,
    ReloadTime = 512,
    Accuracy = 1024,
    MagazineSize = 2048,
    BulletPrefab = 4096,
    GunfirePrefab = 8192,
    ShellPrefab = 16384,
    ShootSound = 32768,
    GunPrefab = 65536,
    BulletType = 131072,
    Flashlight = 262144,
    AutoReload = 524288,
    PreloadTime = 1048576
}
