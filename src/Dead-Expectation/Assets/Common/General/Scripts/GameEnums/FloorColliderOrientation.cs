/*
 * Serializable floor collider side: left, right, up, down or corner.
 */
using System;

[Serializable]
public enum FloorColliderOrientation
{
    Left,
    Right,
    Up,
    Down,
    Corner
}
