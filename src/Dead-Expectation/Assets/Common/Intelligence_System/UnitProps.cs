/// <summary>
/// DONT CHANGE THE ORDER.
/// THE ORDER OF A SAME METHOD HAS TO BE THE SAME IN PHOTON EXTENTION AS IN DE PHOTON EXTENTION
/// </summary>
public enum UnitProps
{
    /// <summary>
    /// Ammo is 0 and Gold is 1, by position.
    /// </summary>
    Ammo,
    Gold
}
