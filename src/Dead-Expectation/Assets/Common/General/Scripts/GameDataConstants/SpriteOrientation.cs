/*
 * Serializable sprite orientation: portrait or landscape.
 */
using System;

[Serializable]
public enum SpriteOrientation
{
    Portrait,
    Landscape
}
