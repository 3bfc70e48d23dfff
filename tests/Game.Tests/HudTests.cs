using System.Linq;
using Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// HUD pieces, camera, requests, language, comics: what was found missing or acting twice.
public class HudTests : GameTest
{
    const string Hud = "GameplayUI/Canvas/Battle/";

    /// <summary>
    /// HUD texts are TextMeshPro; the unit message below uses a UI Text instead.
    /// </summary>
    static string Text(string path) => GameObject.Find(path).GetComponent<TMPro.TMP_Text>().text;

    // the battle HUD of the Professor: his weapon's icon; money and intelligence following the chest's loot
    // picked up; the pet's icon with its health and time to live once it is summoned; a unit message over the player
    // when a hit leaves him low on health, gone after its time
    [Fact]
    public void HudShowsMoneyPetMessageAndWeapon()
    {
        // Playing the Professor gives a Professor player, so the cast holds.
        var professor = (Professor)PlayNewMission(CharacterType.Professor);
        Assert.True(GameObject.Find(Hud + "Weapon/Icon").GetComponent<Image>().enabled);
        // Both counts start at 0 with the default profile.
        Assert.Equal(("0", "0"), (Text(Hud + "MoneyAndIntelligence/Money"), Text(Hud + "MoneyAndIntelligence/Intelligence")));
        var chest = Object.FindObjectOfType<Chest>();
        UseAt(chest.transform.position);
        Seconds(1);
        foreach (var item in Object.FindObjectsOfType<PickableObject>()) UseAt(item.transform.position);
        Assert.True(professor.resources.Money > 0);
        Assert.Equal((professor.resources.Money.ToString(), professor.resources.Intelligence.ToString()),
            (Text(Hud + "MoneyAndIntelligence/Money"), Text(Hud + "MoneyAndIntelligence/Intelligence")));

        // Alpha 0 keeps the pet icon hidden until Space summons the pet.
        Assert.Equal(0, GameObject.Find(Hud + "PetIco").GetComponent<CanvasGroup>().alpha);
        Press("Space");
        var pet = professor.CurrentPet.statsManager;
        Assert.Equal(1, GameObject.Find(Hud + "PetIco").GetComponent<CanvasGroup>().alpha);
        // Health and limit are both cut to whole numbers, e.g. 45.7 of 60 shows "45/60".
        Assert.Equal($"{(int)pet.GetStatTotalValue(UnitStat.Health)}/{(int)pet.GetStatTotalValue(UnitStat.HealthLimit)}", Text(Hud + "PetIco/Text"));
        string timer = Text(Hud + "PetIco/Timer");
        Seconds(1);
        // The time-to-live text changes within a second, so it counts down.
        Assert.NotEqual(timer, Text(Hud + "PetIco/Timer"));

        // A hit of 80 % of the current health leaves 20 %, low enough for the warning message.
        Hit(professor, professor.playerStatsManager.health.Value * 0.8f);
        Frames(2);
        var message = Object.FindObjectOfType<UIUnitMessage>();
        Assert.Equal("I won't last long like this.", message.GetComponentInChildren<UnityEngine.UI.Text>().text);
        // 2.5 s is past the message's time, so it has hidden itself.
        Seconds(2.5f);
        Assert.False(message.gameObject.activeSelf);
    }

    static void UseAt(Vector3 target)
    {
        // Arrived within 0.2 units, with at most 300 frames (5 s) of walking.
        WalkTo(target, () => Vector2.Distance(Player.transform.position, target) <= 0.2f, 300);
        Press("E");
    }

    // cinema_effect turns the cinema bars over the screen on, and again off (as `look` shows); off, the scene's
    // colours come back
    [Fact]
    public void CinemaEffectTurnsBarsOnAndOff()
    {
        PlayNewMission();
        const string bars = "screen GameplayUI/Canvas/CinemaBars";
        var saturation = ZoneManager.Instance.colorEffects.saturation;
        // The value is copied before the toggles, so a change to it would show in the last check.
        float colours = saturation.value;
        Assert.DoesNotContain(bars, Run("look"));
        Run("cinema_effect");
        Assert.Contains(bars, Run("look"));
        Run("cinema_effect");
        Assert.DoesNotContain(bars, Run("look"));
        Assert.Equal(colours, saturation.value);
    }

    // the language switched in the options changes the texts the menu builds (the controls list, the exit
    // request) and is kept after a restart
    [Fact]
    public void LanguageSwitchedInOptionsIsKept()
    {
        ToMainMenu();
        Run("click Options");
        Assert.Equal("English", Text("MainMenuScene/Canvas/GameOptions/Content/Language/Label"));
        Run("click Language/Right");
        Assert.Equal("Russian", Text("MainMenuScene/Canvas/GameOptions/Content/Language/Label"));
        Run("click Controls");
        var actions = Object.FindObjectsOfType<OptionInputItem>().Select(i => i.transform.Find("Action").GetComponent<UIText>().text).ToArray();
        Assert.Contains("Идти влево", actions);
        Assert.DoesNotContain(LocalizationManager.GetText(1), actions);
        Run("click InputOptions/Content/Back");
        Run("click GameOptions/Content/Back");
        Run("click Exit");
        Assert.Equal("Вы уверены, что хотите выйти?", Text("UIRequestScreen(Clone)/Window/Text"));
        Run("click No");

        // Restart keeps the test folder, so the language written to the settings survives.
        Restart();
        LoadMainMenu();
        Assert.Equal(GameLanguage.Russian, LocalizationManager.currentLanguage);
        Assert.Equal("Идти влево", LocalizationManager.GetText(302));
    }
    // the intro comics by keys: E pages on, the arrows highlight an answer, one E answers it and its page shows
    // (the press does not also turn that page); the next E closes the comics
    [Fact]
    public void ComicsAnswerByKeysShowsItsPage()
    {
        SceneManager.LoadScene("MainMenu");
        // By now the comics are open, before the first E.
        Seconds(4.5f);
        var comics = ComicsController.Instance;
        Press("E");
        Press("DownArrow");
        Press("UpArrow");
        Assert.Equal("Answer #1", UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);
        Press("E");
        Assert.Equal("Accepted", comics.CurrentComics.Cursor);
        Press("E");
        Assert.Null(comics.CurrentComics);
        Assert.True(Shown("MainMenuScene/Canvas/MainMenu/Content/NewStory"));
    }

    // a yes/no request by keys: Yes is selected, the right arrow goes to No, Return answers; Return on Yes quits
    [Fact]
    public void RequestIsAnsweredByKeys()
    {
        ToMainMenu();
        Run("click Exit");
        // Yes is selected first, so a plain Return on the second request quits.
        Assert.Equal("Yes", UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);
        Press("RightArrow");
        Press("Return");
        Assert.False(Shown("UIRequestScreen(Clone)/Window"));
        Assert.True(Shown("MainMenuScene/Canvas/MainMenu/Content/NewStory"));
        Run("click Exit");
        Press("Return");
        Seconds(2);
        Assert.True(EngineLoop.QuitRequested);
    }
}
