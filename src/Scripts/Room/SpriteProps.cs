using System;
using UnityEngine;

/// <summary> Whether a wall decoration may be mirrored at random (values before NoFlip may) </summary>
public enum WallDecoFlip
{
    RandomFlip,
    /// <summary>
    /// Keep after every value that may be mirrored, since the values before NoFlip may flip.
    /// </summary>
    NoFlip
}

/// <summary> Whether a wall decoration may cover the wall tiles another one took </summary>
public enum WallDecoOverlap
{
    NoOverlap,
    Overlap
}

/// <summary> A decoration sprite placed on the front walls of a room </summary>
[Serializable]
public class SpriteProps
{
    public GameObject gameObject;
    [Tooltip("Ширина в тайлах стены")]
    public int width = 1;
    [Tooltip("Высота над полом, случайная в пределах")]
    public RangedFloat minMaxHeight;
    public WallDecoFlip flip;
    public WallDecoOverlap overlap;
}
