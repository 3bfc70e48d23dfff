/// <summary>
/// Where to go next: the safe zone or a specified zone.
/// </summary>
public enum NextZoneType
{
    SafeZone,
    Specified
}
