/*
 * Serializable sprite rotation option: none, or by 90 degrees.
 */
using System;

[Serializable]
public enum SpriteRotation
{
    No,
    By90Deg
}
