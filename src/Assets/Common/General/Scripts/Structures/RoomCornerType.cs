using System;

/// <summary>
/// Выпуклый или вогнутый угол
/// </summary>
[Serializable]
public enum RoomCornerType
{
    /// <summary>
    /// Convex is 0 and the default corner type.
    /// </summary>
    Convex,
    Concave
}
