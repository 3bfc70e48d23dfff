using System;

/// <summary>
/// How the damage was dealt: by a melee strike or by a projectile.
/// </summary>
[Serializable]
public enum DamageMethod
{
    Melee,
    Ranged
}
