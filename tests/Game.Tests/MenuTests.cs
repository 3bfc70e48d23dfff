using System.IO;
using Achievements;
using Localization;
using Options;
using StorePlatfroms;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    const string Menu = "MainMenuScene/Canvas/MainMenu/Content/";

    // the studio logos, then the intro comics (localised), then the menu; no Continue without a story.
    [Fact]
    public void StartShowsLogosThenTheIntroComicsThenTheMenu()
    {
        LoadMainMenu();
        Assert.True(Shown("MainMenuScene/Canvas/Studios"));
        Assert.False(Shown("MainMenuScene/Canvas/MainMenu"));
        // The five seconds cover the logos, after which the comics are showing.
        Seconds(5);
        var page = GameObject.Find("MainMenuScene/Canvas/Dialogues/ComicsContent/Inscriptions");
        Assert.Contains(page.GetComponentsInChildren<UIText>(), t => t.text.StartsWith("Arkham, 1926."));
        // Three Next clicks page through the comics, and the last one leaves them for the menu.
        for (int i = 0; i < 3; i++) { Run("click Dialogues/Next"); Seconds(1); }
        Assert.True(Shown(Menu + "NewStory"));
        // A fresh start has no story saved, so Continue must stay hidden.
        Assert.False(Shown(Menu + "Continue"));
    }

    // New story on Hard with a typed name: the profile is made and the mission's zone loads behind the loading screen.
    [Fact]
    public void NewStoryStartsTheMissionInGameplay()
    {
        ToMainMenu();
        Run("click NewStory");
        Assert.Null(Run("click Difficulty/Hard"));
        // The name is set on the field directly rather than typed. StartInputTests covers typing.
        GameObject.Find("MainMenuScene/Canvas/CreateCharacter/Name/InputField").GetComponent<TMP_InputField>().text = "Randolph";
        Assert.Null(Run("click StartGame"));
        Seconds(3);
        Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
        Assert.NotNull(Object.FindObjectOfType<UILoadingScreen>());
        // The profile is read only after the scene has switched, so it is the one the new story
        // made.
        var settings = PlayerProfileController.Profile.profileSettings;
        Assert.Equal(("Randolph", GameDifficultyType.Hard), (settings.profileName, settings.gameDifficultyType));
        Assert.Equal("Prologue", MissionController.currentMission.zoneList.CurrentZone.name);
    }

    // Exit asks first; No goes back to the menu, Yes fades out and quits.
    [Fact]
    public void ExitAsksFirstAndQuitsOnYes()
    {
        ToMainMenu();
        Run("click Exit");
        Assert.Equal("Are you sure you want to exit?", GameObject.Find("UIRequestScreen(Clone)/Window/Text").GetComponent<UIText>().text);
        Assert.Null(Run("click No"));
        Seconds(1);
        // No closes the request screen and leaves the menu in place, and no quit is requested.
        Assert.False(Shown("UIRequestScreen(Clone)"));
        Assert.True(Shown(Menu + "Exit"));
        Assert.False(EngineLoop.QuitRequested);
        Run("click Exit");
        Assert.Null(Run("click Yes"));
        // Yes fades out first, so the quit request is checked two seconds later.
        Seconds(2);
        Assert.True(EngineLoop.QuitRequested);
    }

    // the volume set in the options is saved on Back and comes back after a restart; VSync switched off in the
    // graphics is kept on No and saved on Yes.
    [Fact]
    public void VolumeSetInTheOptionsIsKept()
    {
        ToMainMenu();
        Run("click Options");
        GameObject.Find("MainMenuScene/Canvas/GameOptions/Content/Volume").GetComponent<Slider>().value = 0.2f;
        Assert.Null(Run("click GameOptions/Content/Back"));
        Assert.True(Shown(Menu + "Options"));
        foreach (var answer in new[] { "No", "Yes" })
        {
            Run("click Options");
            Run("click Graphics");
            // Each pass clicks VSync once, turning it off from the saved on state.
            Run("click VSync");
            Run("click GraphicOptions/Content/Back");
            Assert.Null(Run("click " + answer));
            Run("click GameOptions/Content/Back");
            // On No the change is dropped, so the file still says true and the next pass starts
            // from on again. On Yes the file says false.
            Assert.Contains("\"isVSync\":" + (answer == "No" ? "true" : "false"), File.ReadAllText(SaveFile("GlobalSettings.conf")));
        }
        // After the restart the volume must come from GlobalSettings.conf, not from memory.
        Restart();
        LoadMainMenu();
        Assert.Equal(0.2f, SoundSettingsController.currentSetting.volume);
    }

    // a system language the texts lack (German) starts in English. Russian chosen: texts and fonts change, and the
    // language is kept for the next start.
    [Fact]
    public void RussianChangesTextsAndFontsAndIsKept()
    {
        Application.systemLanguage = SystemLanguage.German;
        // The finally puts English back even if the load throws, so later tests do not start in
        // German.
        try { LoadMainMenu(); } finally { Application.systemLanguage = SystemLanguage.English; }
        Assert.Equal(GameLanguage.English, LocalizationManager.currentLanguage);
        Assert.True(Shown("MainMenuScene/Canvas/Studios"));
        // The label exists before the switch, so its font is changed by FontSubstituter reacting
        // to the language change.
        var label = new GameObject("Label", typeof(TextMeshPro), typeof(FontSubstituter)).GetComponent<TextMeshPro>();
        LocalizationManager.ChangeLanguage(GameLanguage.Russian);
        Assert.Equal("Вы уверены, что хотите выйти?", LocalizationManager.GetText(479));
        Assert.Equal("Main Cyrillic SDF", label.font.name);
        // After a restart the saved choice wins over the English system language.
        Restart();
        LoadMainMenu();
        Assert.Equal(GameLanguage.Russian, LocalizationManager.currentLanguage);
    }

    // an unlocked achievement goes to Achievements.conf and to the store; the reset clears both.
    [Fact]
    public void AchievementUnlocksAndResetClearsIt()
    {
        LoadMainMenu();
        // The store's handle for the same achievement is checked alongside the local one.
        var store = new Steamworks.Data.Achievement("CRAFT_YOUR_FIRST_ITEM_AT_A_WORKBENCH");
        AchievementsController.achievements.craftFirstItem.Unlock();
        Assert.True(AchievementsController.achievements.craftFirstItem.IsUnlocked);
        // The unlock is written to Achievements.conf at once, not only when the game saves.
        Assert.Contains("\"craftFirstItem\":{\"isUnlocked\":true}", File.ReadAllText(SaveFile("Achievements.conf")));
        Assert.True(store.State);
        // The reset must clear the file and the store as well as the in-memory flag.
        StorePlatformManager.ResetAchivement();
        Assert.False(AchievementsController.achievements.craftFirstItem.IsUnlocked);
        Assert.Contains("\"craftFirstItem\":{\"isUnlocked\":false}", File.ReadAllText(SaveFile("Achievements.conf")));
        Assert.False(store.State);
    }

    // Continue: the story and the achievements are saved, loaded after a restart, and Continue resumes the story.
    [Fact]
    public void StoryIsSavedAndContinuedAfterARestart()
    {
        StartNewMission(profileSetup: profile => { profile.profileSettings.profileName = "Keeper"; profile.money = 120; });
        AchievementsController.achievements.craftFirstItem.Unlock();
        // The profile file is named by the hash of the profile name plus "_PlayerProfile.conf".
        Assert.True(File.Exists(SaveFile(StringHelper.GetHashString("Keeper") + "_PlayerProfile.conf")));
        Restart();
        ToMainMenu();
        // The achievement survives the restart independently of the story.
        Assert.True(AchievementsController.achievements.craftFirstItem.IsUnlocked);
        Assert.Null(Run("click Continue"));
        Seconds(3);
        Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
        // The money value 120 and the name show that the profile loaded is the one saved, not a
        // fresh default.
        Assert.Equal(("Keeper", 120), (PlayerProfileController.Profile.profileSettings.profileName, PlayerProfileController.Profile.money));
    }
}
