/*
 * Serializable pairing of a floor sprite with its floor type.
 */
using System;
using UnityEngine;

[Serializable]
public struct FloorTileMap
{
    public Sprite sprite;
    public FloorType type;
}
