/// <summary> How the corridors of a zone are built (Corridor.Build picks the builder). </summary>
public enum CorridorType
{
    Bridge
}
