/// <summary>
/// Explicit values: None is -1, so an unset field defaults to Battle.
/// </summary>
public enum SpecialMusicType
{
  None = -1,
  Battle = 0,
  CharacterDeath = 1,
  DefeatFromOldOne = 2,
  VictoryOverOldOne = 3
}
