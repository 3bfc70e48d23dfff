/// <summary>
/// The Veteran: shoots and strikes in melee as the Professor does, with no pet; his throw is a trap that holds the
/// first enemy to step on it (VeteranFriendlyTrap).
/// </summary>
public class Veteran : Professor
{
}
