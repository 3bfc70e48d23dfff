/// <summary> What the player did in the current zone (shown when the zone ends) </summary>
public class ZonePlayStatistic
{
    public int KilledEnemiesCounter { get; set; }
    public int LootedMoneyCounter { get; set; }
    public int LootedIntelligenceCounter { get; set; }
    public int RoomsCount { get; private set; }

    public ZonePlayStatistic(Room[] rooms)
    {
        RoomsCount = rooms != null ? rooms.Length : 0;
    }
}
