/// <summary>
/// Constant string names of main menu screens; as consts, their values are copied into calling code
/// at compile time, so a changed value needs callers rebuilt.
/// </summary>
public static class MainMenuUI
{
    public const string StartGame  = "StartGame";
    public const string MainMenu = "MainMenu";
    public const string Options = "Options";
    public const string PlayerBase = "PlayerBase";
    public const string MissionLobby = "MissionLobby";
    public const string Necronomicon = "Necronomicon";
    public const string SelectHeroes = "SelectHeroes";
    public const string GammSetting = "GammaSetting";
    public const string SelectDifficulty = "SelectDifficulty";
    public const string IntroScreen = "IntroScreen";
}
