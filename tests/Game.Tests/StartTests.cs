using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    // loading the main menu initialises the game (items, localisation, settings and achievement files, store).
    [Fact]
    public void MainMenuInitialisesTheGame()
    {
        LoadMainMenu();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.False(Game.isNeedInitializeGame);
        Assert.NotNull(DataBaseManager.GetItem("AidKit_Small"));
        Assert.Equal("Are you sure you want to exit?", Localization.LocalizationManager.GetText(479));
        Assert.True(File.Exists(SaveFile("Achievements.conf")));
        Assert.True(StorePlatfroms.StorePlatformManager.IsInitialized);
    }

    // the menu loaded again (back from play) skips the logos and keeps the one Aura object of the first load.
    [Fact]
    public void MainMenuLoadedAgainGoesStraightToTheMenu()
    {
        ToMainMenu();
        var aura = AsusAuraEffects.AsusAuraController.Instance;
        SceneLoader.LoadMainMenuScene();
        // Two frames let the reloaded menu scene load and start before its NewStory button is
        // looked for.
        Frames(2);
        Assert.True(Shown("MainMenuScene/Canvas/MainMenu/Content/NewStory"));
        Assert.Same(aura, AsusAuraEffects.AsusAuraController.Instance);
        // A second controller would mean the reload made its own; one object, the same as before,
        // shows it lived through the scene change.
        Assert.Single(Object.FindObjectsOfType<AsusAuraEffects.AsusAuraController>());
    }
}
