/*
 * Serializable lift direction: up (0) or down (1).
 */
using System;

[Serializable]
public enum LiftDir
{
    Up,
    Down
}
