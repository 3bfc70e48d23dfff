/*
 * Serializable placement filter for a sprite: anywhere, on walls, or on floors.
 */
using System;

[Serializable]
public enum SpriteLocation
{
    Any,
    Wall,
    Floor
}
