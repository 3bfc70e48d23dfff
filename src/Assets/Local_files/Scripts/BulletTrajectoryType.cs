using System;

/// <summary>
/// How a bullet flies: straight along the shot, or steering itself to the nearest target.
/// </summary>
[Serializable]
public enum BulletTrajectoryType
{
    Straightforward,
    SelfDirected
}
