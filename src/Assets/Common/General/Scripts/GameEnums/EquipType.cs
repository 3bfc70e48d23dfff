/// <summary>
/// Equipment slots by body part, with None as zero and the default.
/// </summary>
public enum EquipType
{
    None,
    Weapon,
    Head,
    Helmet,
    Face,
    EyeLeft,
    EyeRight,
    Mouth,
    Torso,
    LegLeft,
    LegRight,
    ArmLeft,
    ArmRight,
    ShoulderLeft,
    ShoulderRight
}
