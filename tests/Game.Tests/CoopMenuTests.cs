using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CoopMenuTests : FreshGameTest
{
    const string Canvas = "MainMenuScene/Canvas/";
    static PUN2Controller P2C => PUN2Controller.Instance;

    // the connection states the controller goes through in that time (one sample a frame)
    static List<string> States(float seconds)
    {
        var states = new List<string> { P2C._connectionState };
        for (int i = 0; i < seconds * 60; i++)
        {
            Frames(1);
            if (states[^1] != P2C._connectionState) states.Add(P2C._connectionState);
        }
        return states;
    }

    // Multiplayer connects to the lobby; the default profile plays the Detective
    static void ToMultiplayerStart()
    {
        ToMainMenu();
        Run("click Multiplayer");
        Seconds(1);
        Assert.Equal("P2CInLobby", P2C._connectionState);
        Assert.Null(Run("click Play"));
        Assert.Equal("Detective", GameObject.Find(Canvas + "MultiplayerStart/Character").GetComponent<UIText>().text);
    }

    static void EnterGame()
    {
        Seconds(3);
        Run("key Return"); // the loading screen
        Seconds(1);
    }

    // K1: the menu creates a game and enters it; the zone runs in multiplayer mode with the player spawned through
    // Photon; when another player wins, the win screen's Multiplayer menu leaves the game back to the lobby in the menu
    [Fact]
    public void MenuCreatesAGamePlaysItAndLeavesToTheLobby()
    {
        ToMultiplayerStart();
        Run("click CreateGame");
        Assert.Null(Run("click Create"));
        Assert.True(Shown(Canvas + "MultiplayerCreateGame/Progress"));
        Assert.Equal(new[] { "P2CCreateGame", "P2CInGame" }, States(0.5f));
        EnterGame();
        Assert.Equal(GameplaySceneLoadMode.Multiplayer, ZoneManager.sceneLoadMode);
        Assert.Equal("Detective", PlayerManager.instancePlayer.name);
        Assert.Equal(1001, PlayerManager.instancePlayer.photonView.ViewID);

        PhotonNetwork.RaiseEvent((byte)PUN2CustomEvents.Win, null, P2C.ReOptsAll, P2C.CommonSendOpts);
        Frames(2);
        Assert.False(PhotonNetwork.InRoom);
        Assert.Null(Run("click MultiplayerWin/Content/MultiplayerMenu"));
        Seconds(1);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal("P2CInLobby", P2C._connectionState);
    }

    // K1: with no game to join, a random join fails back to the start screen; a game left a moment ago is listed
    // and joined by its name
    [Fact]
    public void JoinScreenJoinsAListedGameAndFailsWithoutOne()
    {
        ToMultiplayerStart();
        Run("click JoinGame");
        Run("click RandomGame");
        Seconds(0.5f);
        Assert.True(Shown(Canvas + "MultiplayerStart"));
        Assert.False(PhotonNetwork.InRoom);

        Run("click CreateGame");
        Run("click Create");
        EnterGame();
        var game = PhotonNetwork.CurrentRoom.Name;
        P2C.LeaveGameToMenu();
        Seconds(1);
        Run("click Multiplayer");
        Run("click Play");
        Run("click JoinGame");
        Assert.Null(Run("click " + game));
        Assert.Equal(new[] { "P2CJoinGame", "P2CInGame" }, States(0.5f));
        EnterGame();
        Assert.Equal(game, PhotonNetwork.CurrentRoom.Name);
        Assert.Equal(GameplaySceneLoadMode.Multiplayer, ZoneManager.sceneLoadMode);
    }

    // K1: the co-op default character, the Detective, walks with a key in the game the menu created
    [Fact]
    public void DetectiveWalksInACreatedGame()
    {
        ToMultiplayerStart();
        Run("click CreateGame");
        Run("click Create");
        EnterGame();
        var detective = PlayerManager.instancePlayer;
        var start = detective.transform.position;
        Input.SetKey(KeyCode.D, true);
        Seconds(0.5f);
        Assert.IsType<MovePlayer>(detective.currentState);
        Input.SetKey(KeyCode.D, false);
        Assert.True(detective.transform.position.x > start.x + 1, "moved to " + detective.transform.position);
    }
}
