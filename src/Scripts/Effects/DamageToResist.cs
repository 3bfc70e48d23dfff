/// <summary>
/// Maps a damage type to the unit stat that resists it; unlike DamageToBonus, it also covers
/// Oxygen, Bio and Radiation.
/// </summary>
public static class DamageToResist
{
    public static UnitStat GetUnitResistStat(DamageType damage)
    {
        switch (damage) {
            case DamageType.Acid: return UnitStat.AcidResist;
            case DamageType.Electrical: return UnitStat.ElectricalResist;
            case DamageType.Fire: return UnitStat.FireResist;
            case DamageType.Ice: return UnitStat.FrostResist;
            case DamageType.Mental: return UnitStat.MentalResist;
            case DamageType.Physical: return UnitStat.PhysicalResist;
            case DamageType.Poison: return UnitStat.PoisonResist;
            case DamageType.Oxygen: return UnitStat.AnoxiaResist;
            case DamageType.Bio: return UnitStat.BioResist;
            case DamageType.Radiation: return UnitStat.RadiationResist;
            // An unlisted type returns UnitStat.None, not the physical fallback that DamageToBonus
            // uses.
            default: return UnitStat.None;
        }
    }
}
