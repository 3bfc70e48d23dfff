using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// A new run of the game: besides the engine (reset by GameTest), the game's own statics start as in a new process.
public abstract class FreshGameTest : GameTest
{
    protected FreshGameTest() => Restart();

    // quits and starts again on the same game folder (the saves stay)
    protected static void Restart()
    {
        EngineLoop.Reset();
        Program.RegisterScenes();   // the start again: scenes and the project's physics settings (Reset cleared them)
        Game.state = GameState.None;
        GameInitializer.isInitialized = false;
        UISelectDifficultyScreen.currentSelectDifficulty = GameDifficultyType.Normal;
        foreach (var t in new[] { typeof(Options.SoundSettingsController), typeof(Options.GraphicsSettingsController) })
            t.GetField("isInit", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    }

    protected static bool Shown(string path) => GameObject.Find(path) != null;

    // the start: logos, then the intro comics, paged with Next until it closes; then the main menu
    protected static void ToMainMenu()
    {
        SceneManager.LoadScene("MainMenu");
        Seconds(6);
        for (int i = 0; i < 3; i++) { Assert.Null(Run("click Dialogues/Next")); Seconds(1); }
        Assert.True(Shown("MainMenuScene/Canvas/MainMenu/Content/NewStory"));
    }

    protected string SaveFile(string name) => Path.Combine(DataPath, "Save", name);
}

public class StartTests : FreshGameTest
{
    // S1: loading the main menu initialises the game (items, localisation, settings and achievement files, store).
    [Fact]
    public void MainMenuInitialisesTheGame()
    {
        SceneManager.LoadScene("MainMenu");
        Seconds(1);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.False(Game.isNeedInitializeGame);
        Assert.NotNull(DataBaseManager.GetItem("AidKit_Small"));
        Assert.Equal("Are you sure you want to exit?", Localization.LocalizationManager.GetText(479));
        Assert.True(File.Exists(SaveFile("Achievements.conf")));
        Assert.True(StorePlatfroms.StorePlatformManager.IsInitialized);
    }

    // S1: the menu loaded again (back from play) skips the logos and keeps the one Aura object of the first load.
    [Fact]
    public void MainMenuLoadedAgainGoesStraightToTheMenu()
    {
        ToMainMenu();
        var aura = AsusAuraEffects.AsusAuraController.Instance;
        SceneLoader.LoadMainMenuScene();
        Frames(2);
        Assert.True(Shown("MainMenuScene/Canvas/MainMenu/Content/NewStory"));
        Assert.Same(aura, AsusAuraEffects.AsusAuraController.Instance);
        Assert.Single(Object.FindObjectsOfType<AsusAuraEffects.AsusAuraController>());
    }
}
