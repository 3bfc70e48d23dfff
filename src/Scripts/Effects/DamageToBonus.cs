/// <summary>
/// Maps a damage type to the unit stat that boosts outgoing damage of that type, using a single
/// switch.
/// </summary>
public static class DamageToBonus
{
    public static UnitStat For(DamageType damage)
    {
        switch (damage) {
            case DamageType.Acid: return UnitStat.AcidDamage;
            case DamageType.Electrical: return UnitStat.ElectricDamage;
            case DamageType.Fire: return UnitStat.FireDamage;
            case DamageType.Ice: return UnitStat.IceDamage;
            case DamageType.Mental: return UnitStat.MentalDamage;
            case DamageType.Physical: return UnitStat.PhysicalDamage;
            case DamageType.Poison: return UnitStat.PoisonDamage;
            // Oxygen, Bio, Radiation and any other unlisted type fall back to the physical damage
            // stat.
            default: return UnitStat.PhysicalDamage;
        }
    }
}
