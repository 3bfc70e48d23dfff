using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine and the game keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts as a new run of the start: a fresh engine (no objects, time 0), the game's statics as in a new
// process, the scenes registered as the start registers them, and a game folder of its own. Lines go through the
// start's own Run (console commands, key, click, wait).
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath;

    protected GameTest()
    {
        // A fresh folder per test, so no save from one test is seen by another; Dispose deletes
        // it.
        DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        // The game reads and writes here; SaveFile looks in DataPath/Save, and persistent data
        // goes to a subfolder of the same test folder.
        Application.dataPath = DataPath;
        Application.persistentDataPath = Path.Combine(DataPath, "Persistent");
        Restart();
    }

    // quits and starts again on the same game folder (the saves stay)
    protected static void Restart()
    {
        // Clears every object and sets time back to 0, which also drops the scenes, so
        // RegisterScenes has to follow it.
        EngineLoop.Reset();
        Program.RegisterScenes();   // the start again: scenes and the project's physics settings (Reset cleared them)
        // These statics outlive a test in one process; left alone, a test would start with the
        // last test's game already initialized or its chosen difficulty.
        Game.state = GameState.None;
        GameInitializer.isInitialized = false;
        UISelectDifficultyScreen.currentSelectDifficulty = GameDifficultyType.Normal;
        // The isInit flags are private statics, so they are reset by reflection; otherwise the
        // settings controllers keep the last test's flag.
        foreach (var t in new[] { typeof(Options.SoundSettingsController), typeof(Options.GraphicsSettingsController) })
            t.GetField("isInit", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    }

    protected static void Frames(int count = 1)
    {
        // Each frame is 1/60 s of game time, so Frames(60) advances one second.
        for (int i = 0; i < count; i++) EngineLoop.Frame(1f / 60f);
    }

    /// <summary>
    /// Invariant keeps the decimal dot under any culture, so 0.5 is sent as "wait 0.5" and never
    /// "wait 0,5".
    /// </summary>
    protected static void Seconds(float seconds) => Program.Run(FormattableString.Invariant($"wait {seconds}"));

    protected static string Run(string line) => Program.Run(line);

    // a key pressed for one frame, then a frame with it up (the game acts on it; a new press needs that frame)
    protected static void Press(string key) { Run("key " + key); Frames(1); }

    // a player's key press: down for a few frames, then up for a frame
    protected static void Press(KeyCode key) { Hold(key, 0.1f); Frames(1); }

    /// <summary>
    /// Seconds runs frames while the key is held; 0.1 s is six frames.
    /// </summary>
    protected static void Hold(KeyCode key, float seconds) { Input.SetKey(key, true); Seconds(seconds); Input.SetKey(key, false); }

    // what the game prints (Debug.Log) while the lines run
    protected static string Printed(Action lines)
    {
        // The old writer is put back in finally, so a failing line does not leave later output
        // captured.
        var was = System.Console.Out;
        var printed = new StringWriter();
        System.Console.SetOut(printed);
        try { lines(); }
        finally { System.Console.SetOut(was); }
        return printed.ToString();
    }

    protected static bool Shown(string path) => GameObject.Find(path) != null;

    protected string SaveFile(string name) => Path.Combine(DataPath, "Save", name);

    protected static UnitPlayer Player => PlayerManager.instancePlayer;

    // the main menu scene loaded and run for a second (its logos show)
    protected static void LoadMainMenu()
    {
        SceneManager.LoadScene("MainMenu");
        Seconds(1);
    }

    // the start: logos, then the intro comics, paged with Next until it closes; then the main menu
    protected static void ToMainMenu()
    {
        LoadMainMenu();
        Seconds(5);
        // Each Next click must answer null; three of them page through the comics until they
        // close.
        for (int i = 0; i < 3; i++) { Assert.Null(Run("click Dialogues/Next")); Seconds(1); }
        Assert.True(Shown("MainMenuScene/Canvas/MainMenu/Content/NewStory"));
    }

    // New story and Start game clicked in the main menu: the story's first zone (the prologue) loads behind the loading screen
    protected static void ClickNewStory()
    {
        ToMainMenu();
        Run("click NewStory");
        Run("click StartGame");
    }

    // ClickNewStory, then in play: the loading screen closed and the player stood up
    protected static void PlayNewStoryFromMenu()
    {
        ClickNewStory();
        CloseLoadingScreen();
    }

    // the main menu loaded, then a new mission in the test zone started with the default profile
    // playing the character, changed by profileSetup
    protected static void StartNewMission(CharacterType character = CharacterType.MummyPrologue, Action<PlayerProfileData> profileSetup = null)
    {
        LoadMainMenu();
        var profile = PlayerProfileData.GetDefault();
        if (character != CharacterType.MummyPrologue) profile.characters.Add(CharacterSaveData.GetDefault(character));
        profile.profileSettings.characterSelected = character;
        profile.mission = new PlayerProfileMission(new ZoneList(new ZoneConfigResource { name = "TestZone", path = "Zones/TestZone/TestZone" }));
        profileSetup?.Invoke(profile);
        MissionController.StartNewMission(profile);
    }

    // StartNewMission, then in play: the loading screen closed and the player stood up
    protected static UnitPlayer PlayNewMission(CharacterType character = CharacterType.MummyPrologue, Action<PlayerProfileData> profileSetup = null)
    {
        StartNewMission(character, profileSetup);
        CloseLoadingScreen();
        return Player;
    }

    // the zone loads, a key closes the loading screen once it says the zone is ready (the planning threads take real
    // time); then some time to settle (the prologue character first stands up from his chair)
    protected static void CloseLoadingScreen(float settleSeconds = 3)
    {
        Seconds(3);
        // The planning threads run in real time, not engine time, so this waits at most 300 × 10
        // ms of real sleep, one frame each, and stops as soon as LoadingComplete shows.
        for (int i = 0; i < 300 && !Shown("LoadingScreen(Clone)/StatusPanel/LoadingComplete"); i++) { System.Threading.Thread.Sleep(10); Frames(1); }
        Run("key Return");
        Seconds(settleSeconds);
    }

    // the player enters the test zone's first hall, where an enemy waits
    protected static Room ToHall()
    {
        var hall = ZoneManager.Instance.roomCatalog.First(r => r.RoomName == "Hall");
        ZoneManager.Instance.JumpToRoom(hall);
        Frames(1);
        return hall;
    }

    // walks (WASD) toward the target until arrived (at most that many frames)
    protected static void WalkTo(Vector3 target, Func<bool> arrived, int maxFrames)
    {
        // Keys are set again every frame from the distance left; within 0.1 on an axis both keys
        // of that axis are up, so the player does not swing back and forth at the target.
        for (int i = 0; i < maxFrames && !arrived(); i++)
        {
            var d = target - Player.transform.position;
            Input.SetKey(KeyCode.D, d.x > 0.1f); Input.SetKey(KeyCode.A, d.x < -0.1f);
            Input.SetKey(KeyCode.W, d.y > 0.1f); Input.SetKey(KeyCode.S, d.y < -0.1f);
            Frames(1);
        }
        // Lets go of every key, so the next input starts with nothing held.
        Input.ResetInputAxes();
    }

    protected static void Hit(Unit unit, float value, DamageMethod method = DamageMethod.Melee) =>
        unit.SetDamage(new Damage { type = DamageType.Physical, method = method, value = value }, unit.transform.position);

    protected static PUN2Controller P2C => PUN2Controller.Instance;

    // the connection states the co-op controller goes through in that time (one sample a frame)
    protected static List<string> ConnectionStates(float seconds)
    {
        var states = new List<string> { P2C._connectionState };
        // seconds × 60 frames, so 1 s gives 60 samples; only changes are recorded, so a state held
        // over many frames appears once.
        for (int i = 0; i < seconds * 60; i++)
        {
            Frames(1);
            if (states[^1] != P2C._connectionState) states.Add(P2C._connectionState);
        }
        return states;
    }

    // the main menu's Multiplayer connects to the lobby
    protected static void ToLobby()
    {
        ToMainMenu();
        Run("click Multiplayer");
        Assert.Equal(new[] { "P2CConnectingToServer", "P2CWaitBeforeJoinLobby", "P2CJoiningLobby", "P2CInLobby" }, ConnectionStates(1));
    }

    // the multiplayer start screen's Create game, then Create: the game is created and joined, and its zone played
    protected static void CreateCoopGame()
    {
        Run("click CreateGame");
        Run("click Create");
        CloseLoadingScreen(1);
    }

    public void Dispose()
    {
        // Reset again, so no object of this test lives on into the next.
        EngineLoop.Reset();
        // Deleting the folder is best effort; an IOException here would otherwise fail a test that
        // passed.
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
