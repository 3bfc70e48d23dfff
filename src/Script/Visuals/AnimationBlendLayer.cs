/// <summary>
/// Spine track of a unit's animation (the value is the track index).
/// </summary>
public enum AnimationBlendLayer
{
    Base = 0,
    Base2 = 1,
    Attack = 2
}
