using System;

namespace ZoneGeneration
{
    /// <summary> What a planned room is in the zone. </summary>
    public enum RoomAssignment
    {
        MainPath,   // first room, rooms of the main path and the final room
        Extra,      // side rooms attached to the main path
        Secret,     // secret rooms (behind secret doors)
        Special     // rooms an obligatory door asks for (DoorArea.obligRoom)
    }

    /// <summary>
    /// What a planned corridor is. A straight corridor between two rooms was named MainPath by the planner's
    /// state, Common by the builder, Straight by the planner and the minimap and Single by the corridor scene
    /// code: the names are one value.
    /// </summary>
    public enum CorridorAssignment
    {
        Straight,
        MainPath = Straight,
        Common = Straight,
        Single = Straight,
        Bent,       // two elbows joined at a corner
        Temporal,   // a place kept free in front of an obligatory door until its room is planned
        ZoneEntry   // the way into the zone (not narrowed by the gap around other corridors)
    }

    public enum CorridorStatusId
    {
        Free,
        Intersecting,
        FirstElbowIntersecting,
        SecondElbowIntersecting,
        NotFree
    }

    public enum CorridorElbow
    {
        First,
        Second
    }

    /// <summary> Filter of ZoneGenerationState.GetRooms </summary>
    [Flags]
    public enum ExcludeRooms
    {
        None = 0,
        Extra = 1,          // rooms not on the main path
        ZeroLayer = 2,      // rooms assigned to layer 0
        SecretAttached = 4, // rooms that already have a secret room attached
        NoDuplicates = 8,   // rooms whose config must not repeat
        Final = 16,         // the final room
        MainPath = 32       // rooms of the main path
    }

    /// <summary> The way a corridor (or its elbow) heads, from the room it starts at. </summary>
    public enum Orientation
    {
        Top,
        Up = Top,
        Bottom,
        Left,
        Right
    }

    /// <summary> Doors on the top and bottom borders (vertical corridors) or on the left and right borders. </summary>
    public enum DoorGroup
    {
        None,
        Horizontal,
        Vertical
    }
}
