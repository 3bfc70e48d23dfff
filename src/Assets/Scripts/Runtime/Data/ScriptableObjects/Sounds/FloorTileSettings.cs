/*
 * Asset made from the Audio menu that holds a list of floor-tile mappings.
 */
using System.Collections.Generic;
using UnityEngine;


    [CreateAssetMenu(fileName = "FloorTileSettings", menuName = "Audio/FloorTileSettings")]
    public class FloorTileSettings : ScriptableObject
    {
        public List<FloorTileMap> floorTileTypeList;
    }
