using System.Collections.Generic;
using System.Linq;
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class InputSoundTests : GameTest
{
    /// <summary>
    /// Null when nothing is selected.
    /// </summary>
    static string Selected => EventSystem.current.currentSelectedGameObject?.name;
    static UIScreenName Screen => UIScreenManager.Instance.currentScreenName;

    /// <summary>
    /// A new list on every read, so each call sees only the sources playing at that moment.
    /// </summary>
    static List<AudioSource> Playing => new List<AudioSource>(Object.FindObjectsOfType<AudioSource>()).FindAll(s => s.isPlaying);

    static void Tap(InputDevice pad, InputControlType control)
    {
        // The release and its frame let the next tap count as a new press.
        pad.Press(control); Frames(1); pad.Release(control); Frames(1);
    }

    // the arrows move the selection along the main menu (past the hidden Continue), Enter clicks the selected button
    [Fact]
    public void ArrowsMoveAlongTheMenuAndEnterConfirms()
    {
        ToMainMenu();
        Assert.Equal("NewStory", Selected);
        Press("DownArrow");
        // Down from NewStory lands on Multiplayer, so the hidden Continue is passed over.
        Assert.Equal("Multiplayer", Selected);
        Press("DownArrow");
        Assert.Equal("Options", Selected);
        Press("Return");
        Assert.Equal(UIScreenName.GameOptions, Screen);
    }

    // a pad's d-pad moves the selection and its A button clicks; the pad becomes the device in use (no cursor)
    // until the mouse moves
    [Fact]
    public void PadTakesOverTheMenuUntilTheMouseMoves()
    {
        ToMainMenu();
        Assert.True(Cursor.visible);
        var pad = InputManager.SimulateGamepad();
        Tap(pad, InputControlType.DPadDown);
        Assert.Equal(InputDeviceType.XJoystick, GlobalInputManager.currentInputDeviceType);
        Assert.False(Cursor.visible);
        Assert.Equal("Multiplayer", Selected);
        Tap(pad, InputControlType.DPadUp);
        // Up returns to NewStory, and A clicks it, which opens character creation.
        Tap(pad, InputControlType.Action1);
        Assert.Equal(UIScreenName.CreateCharacter, Screen);
        // Moving the mouse hands the device back to the keyboard and brings the cursor back.
        Input.SetMousePosition(new Vector3(100, 100));
        Frames(1);
        Assert.Equal(InputDeviceType.Keyboard, GlobalInputManager.currentInputDeviceType);
        Assert.True(Cursor.visible);
    }

    // a key rebound in Options > Controls is saved in the settings file and still moves up after a restart (W no more);
    // the pad selects the next action below and rebinds it too
    [Fact]
    public void ReboundKeyIsKeptAfterARestart()
    {
        ToMainMenu();
        Run("click Options");
        Run("click Controls");
        // The first clone in the list is the move-up action.
        Run("click ItemTemplate(Clone)"); // the first action: move up (W)
        Run("key K");
        // The pad moves to the next action, A opens it for rebinding, and U binds it.
        Run("pad DPadDown");
        Run("pad Action1");
        Run("key U");
        var keys = GameObject.Find("InputOptions/Content/List").GetComponentsInChildren<OptionInputItem>().Select(i => i.nameKey.text);
        Assert.Equal(new[] { "[ K ]", "[ U ]" }, keys.Take(2));

        Restart();
        SceneManager.LoadScene("MainMenu");
        // The menu gets two frames before any key is pressed.
        Frames(2);
        Input.SetKey(KeyCode.K, true);
        Frames(1);
        Assert.True(GlobalInputManager.PlayerActions.up.IsPressed);
        Input.SetKey(KeyCode.K, false);
        // K is released first, so only W is held when up is checked.
        Input.SetKey(KeyCode.W, true);
        Frames(1);
        Assert.False(GlobalInputManager.PlayerActions.up.IsPressed);
    }

    // the main menu plays its music at the settings' volumes (master 0.5 x music 1); the Volume slider at 0 mutes it
    [Fact]
    public void MenuMusicFollowsTheVolumeSetting()
    {
        ToMainMenu();
        var music = Playing.Find(s => s.loop);
        Assert.Equal("MainMenu", music.clip.name);
        Seconds(1.5f); // faded in
        // 0.5 is master 0.5 × music 1, compared to three decimals.
        Assert.Equal(0.5f, music.volume, 3);
        Run("click Options");
        // The slider is set directly, so only its change handler runs, not a click.
        GameObject.Find("GameOptions/Content/Volume").GetComponent<Slider>().value = 0f;
        Frames(1);
        Assert.True(music.mute);
        Assert.Equal(0f, music.volume);
    }

    // in the zone its song plays at the settings' volume, steps on the Entrance's wooden floor sound wood, and the
    // quest log (J) opens with the interface's screen sound
    [Fact]
    public void ZoneSongStepsOnWoodAndScreenSound()
    {
        PlayNewMission();
        var song = Playing.Find(s => s.loop);
        Assert.Equal("Theme", song.clip.name);
        Assert.Equal(0.5f, song.volume, 3);
        var heard = new HashSet<string>();
        Input.SetKey(KeyCode.W, true);
        // One second of walking, sampled every frame so short step sounds are not missed.
        for (int i = 0; i < 60; i++) { Frames(1); Playing.ForEach(s => heard.Add(s.clip.name)); }
        Input.SetKey(KeyCode.W, false);
        Assert.Contains(heard, name => name.StartsWith("Wood"));
        Run("key J");
        var screenSound = Playing.Find(s => s.clip.name == "ScreenOpen");
        Assert.Equal(0.5f, screenSound.volume, 3);
    }
}
