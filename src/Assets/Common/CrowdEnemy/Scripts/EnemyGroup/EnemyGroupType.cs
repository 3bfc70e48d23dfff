/// <summary>
/// Names three enemy group arrangements, numbered 0 to 2 by default.
/// </summary>
public enum EnemyGroupType
{
    Crowd,
    Surround,
    LeaderDefence
}
