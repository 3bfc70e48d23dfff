/*
 * Serializable teleporter behaviour: teleport or flip.
 */
using System;

[Serializable]
public enum TeleportMode
{
    Teleport,
    Flip
}
