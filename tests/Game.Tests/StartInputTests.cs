using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The start passes on what a player does (held keys, the mouse, typed text, the gamepad, clicks that select) and its
// `look` shows what a player would see and hear.
public class StartInputTests : GameTest
{
    const string Hud = "GameplayUI/Canvas/Battle/";

    static float Health => Player.playerStatsManager.health.Value;

    // the health flask's text and bar as `look` shows them
    static (string text, string fill) Flask(string look) =>
        (look.Split('\n').Single(l => l.StartsWith($"text {Hud}HealthFlask/Text: ")), look.Split('\n').Single(l => l.StartsWith($"fill {Hud}HealthFlask/Fill: ")));

    /// <summary>
    /// Built from the current stats, so it matches at any health.
    /// </summary>
    static string HealthText => $"text {Hud}HealthFlask/Text: {Health}/{Player.playerStatsManager.healthLimit.Value}";

    static void WaitUntil(Func<bool> done)
    {
        // Polls for at most 100 × 0.1 s, which is 10 s, then returns whether or not done holds.
        for (int i = 0; i < 100 && !done(); i++) Seconds(0.1f);
    }

    // held keys walk the player until released, two at once diagonally; in the hall `look` shows the ghoul,
    // where and its health; it hits him: `look` shows the health text and bar fall with the hit and rise with an aid kit;
    // at zero health he dies (the death screen), and `look` shows the pad's rumble on death for half a second
    [Fact]
    public void HeldKeysWalkAndLookShowsHitsHealingAndTheDeathRumble()
    {
        PlayNewMission();
        var flask = Flask(Run("look"));
        Assert.Equal(HealthText, flask.text);
        Assert.Equal($"fill {Hud}HealthFlask/Fill: 0.5", flask.fill);
        // The start is before any walking, so later positions are measured from here.
        var start = Player.transform.position;
        Run("down D");
        Seconds(0.5f);
        Assert.IsType<MovePlayer>(Player.currentState);
        Run("up D");
        Seconds(0.1f);
        Assert.IsType<IdlePlayer>(Player.currentState);
        var stop = Player.transform.position;
        // D alone walks right by more than 1 and leaves the height unchanged.
        Assert.True(stop.x > start.x + 1 && stop.y == start.y, "walked to " + stop);
        Seconds(0.5f);
        // The player does not drift after the key is up.
        Assert.Equal(stop, Player.transform.position);
        Run("down A");
        Seconds(0.5f);
        Run("up A");
        Run("down W");
        Run("down A");
        Seconds(0.5f);
        // W and A held together move him up and left at once.
        Assert.True(Player.transform.position.x < start.x - 1 && Player.transform.position.y > start.y + 0.5f, "walked to " + Player.transform.position);
        Run("up W");
        Run("up A");
        ToHall();
        float full = Health;
        WaitUntil(() => Health < full);
        Seconds(0.5f);
        var look = Run("look");
        var hit = Flask(look);
        // The ghoul line gives its path in the scene, its world and screen position, and its
        // health of 30.
        Assert.Matches(@"world ZoneGeneration/Zones/TestZone/Hall \(MainPath\) \(2\)/Enemies/Ghoul\(Clone\): at [-\d.]+ [-\d.]+, screen \d+ \d+, health 30", look);
        Assert.Equal(HealthText, hit.text);
        // Both lines share the same prefix and the fills are plain decimals from 0 to 1, so
        // ordinal order follows the value. A lower line means a lower bar.
        Assert.True(string.CompareOrdinal(hit.fill, flask.fill) < 0, hit.fill);
        Run("add_item AidKit_Small");
        Run("key Alpha1");
        Seconds(0.3f);
        var healed = Flask(Run("look"));
        Assert.Equal(HealthText, healed.text);
        Assert.True(string.CompareOrdinal(healed.fill, hit.fill) > 0, healed.fill);

        Run("pad LeftStickUp");
        // No rumble before death.
        Assert.Contains("rumble Simulated Gamepad: 0 0", Run("look"));
        WaitUntil(() => Health <= 0);
        Seconds(0.1f);
        // The death rumble is 0.8 on both motors.
        Assert.Contains("rumble Simulated Gamepad: 0.8 0.8", Run("look"));
        Seconds(0.6f);
        // By 0.7 s after the death the half-second rumble has stopped.
        Assert.Contains("rumble Simulated Gamepad: 0 0", Run("look"));
        Assert.True(Player.isDead);
        WaitUntil(() => GameplayUIManager.Inst.currentActiveelement == "Die");
        Assert.Equal("Die", GameplayUIManager.Inst.currentActiveelement);
    }

    // the co-op Detective's gun fires toward the mouse (above him, then below); `look` shows the magazine after a shot
    [Fact]
    public void MouseAimsTheShotAndLookShowsTheAmmo()
    {
        ToLobby();
        Run("click Play");
        CreateCoopGame();
        // Shots fired before the reload ends would not leave the gun.
        Seconds(1); // the gun's first reload
        var at = Camera.main.WorldToScreenPoint(Player.transform.position);
        foreach (float dy in new[] { 300f, -300f })
        {
            // The invariant format keeps '.' as the decimal sign in the command whatever the
            // culture.
            Run(FormattableString.Invariant($"mouse {at.x} {at.y + dy}"));
            Run("down Mouse0");
            Frames(1);
            Run("up Mouse0");
            var bullets = UnityEngine.Object.FindObjectsOfType<Bullet>();
            Assert.NotEmpty(bullets);
            Assert.All(bullets, b => Assert.True(b.transform.right.y * dy > 0)); // they fly along their right
            // The ammo is checked after the first shot only, before the next reload refills it.
            if (dy > 0)
            {
                Frames(1);
                var look = Run("look");
                // One shot leaves 1 round of 2, so the bar is at 1/2, which is 0.5.
                Assert.Contains($"text {Hud}Ammo/View/Text: 1/2", look);
                Assert.Contains($"fill {Hud}Ammo/View/Fill: 0.5", look);
            }
            // This waits out the reload, so the next shot can fire.
            Seconds(1);
        }
    }

    // a name typed into the new story's name field is the profile's name; with none typed the code gives one
    [Fact]
    public void TypedNameIsTheNewStorysProfileName()
    {
        foreach (var typed in new[] { "", "Alice" })
        {
            // Each pass restarts, so the second name goes into a fresh story.
            Restart();
            ToMainMenu();
            Run("click NewStory");
            Run("click Name");
            Run("type " + typed);
            Run("key Return");
            Run("click StartGame");
            Seconds(2);
            // With nothing typed the name is "player" followed by digits.
            Assert.Matches(typed == "" ? "^player[0-9]+$" : "^Alice$", PlayerProfileController.Profile.profileSettings.profileName);
        }
    }

    // the pad moves through the main menu and opens the options; there a clicked volume slider moves with the arrows,
    // is saved on Back, and `look` hears the menu music at the new volume
    [Fact]
    public void PadOpensOptionsWhereArrowsMoveTheVolumeThatIsSaved()
    {
        ToMainMenu();
        // The menu music starts at volume 0.5.
        Assert.Contains("sound SoundManager/Sound 0: MainMenu (loop), volume 0.5", Run("look"));
        Run("pad DPadDown");
        Run("pad DPadDown");
        Run("pad Action1");
        Assert.Contains("screen MainMenuScene/Canvas/GameOptions", Run("look"));
        Run("click Volume");
        Run("key LeftArrow");
        Seconds(0.2f);
        Run("key LeftArrow");
        Run("click GameOptions/Content/Back");
        // Two left-arrow presses took the volume from 0.5 to 0.3.
        Assert.Contains("\"volume\":0.3,", File.ReadAllText(SaveFile("GlobalSettings.conf")));
        Assert.Contains("sound SoundManager/Sound 0: MainMenu (loop), volume 0.3", Run("look"));
    }
}
