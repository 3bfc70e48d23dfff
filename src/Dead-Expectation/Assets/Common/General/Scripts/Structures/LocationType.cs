/// <summary>
/// Location kinds: Room (0) and Corridor (1).
/// </summary>
public enum LocationType
{
    Room,
    Corridor,
}
