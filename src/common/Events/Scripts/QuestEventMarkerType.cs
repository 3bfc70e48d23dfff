/*
 * Flags for where a quest event marker shows: minimap, global map, gameplay.
 */
using System;

namespace GamePlayEvents
{
    [Flags]
    [Serializable]
    public enum QuestEventMarkerType
    {
        MiniMap = 1, 
        GlobalMap = 2,
        Gameplay = 4
    }
}
