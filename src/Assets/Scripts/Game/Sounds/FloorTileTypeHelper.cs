/*
 * Holds a floor type set in the inspector on a tile object.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class FloorTileTypeHelper : MonoBehaviour
{
    public FloorType floorType;
}
