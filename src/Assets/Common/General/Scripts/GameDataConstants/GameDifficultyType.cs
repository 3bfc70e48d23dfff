/// <summary>
/// Three difficulty levels, Easy through Hard, numbered 0 to 2.
/// </summary>
public enum GameDifficultyType
{
    Easy,
    Normal,
    Hard
}
