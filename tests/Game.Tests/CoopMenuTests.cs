using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CoopMenuTests : GameTest
{
    /// <summary>
    /// Prefix of the main menu's paths for GameObject.Find; inside this class the name hides the
    /// Canvas type.
    /// </summary>
    const string Canvas = "MainMenuScene/Canvas/";

    // Multiplayer connects to the lobby; the default profile plays the Detective
    static void ToMultiplayerStart()
    {
        ToLobby();
        Assert.Null(Run("click Play"));
        Assert.Equal("Detective", GameObject.Find(Canvas + "MultiplayerStart/Character").GetComponent<UIText>().text);
    }

    // the menu creates a game (of the name typed into its field) and enters it; the zone runs in multiplayer mode with the player spawned through
    // Photon; the enemies' ownership events make this client the Hall enemy's owner and a KillEnemy event kills it;
    // another player's drop event drops the item here; when another player wins, the win screen's Multiplayer menu
    // leaves the game back to the lobby in the menu's multiplayer screen
    [Fact]
    public void MenuCreatesAGamePlaysItAndLeavesToTheLobby()
    {
        ToMultiplayerStart();
        Run("click CreateGame");
        Run("click GameName");
        Run("type Bob");
        Assert.Null(Run("click Create"));
        Assert.True(Shown(Canvas + "MultiplayerCreateGame/Progress"));
        Assert.Equal(new[] { "P2CCreateGame", "P2CInGame" }, ConnectionStates(0.5f));
        CloseLoadingScreen(1);
        Assert.Equal(GameplaySceneLoadMode.Multiplayer, ZoneManager.sceneLoadMode);
        Assert.Equal("Detective", Player.name);
        // PUN numbers views as actor number × 1000 + n, so 1001 is the first view of the room's
        // first player.
        Assert.Equal(1001, Player.photonView.ViewID);
        // The game starts in its first zone.
        Assert.Equal(0, PhotonNetwork.CurrentRoom.CustomProperties["ZoneIdx"]);
        Assert.Equal("Bob", PhotonNetwork.CurrentRoom.Name);

        var hall = ZoneManager.Instance.roomCatalog[1];
        ZoneManager.Instance.JumpToRoom(hall);
        Seconds(2);
        var enemy = hall.enemyList[0];
        PUN2Controller.enemyEvents.RaiseKillEnemyEvent(enemy.Guid, hall.Number);
        Frames(2);
        Assert.True(enemy.isDead);
        // The drop payload is the room number, the position, the item name and an id.
        PhotonNetwork.RaiseEvent((byte)PUN2CustomEvents.PlayerDropsItem,
            new object[] { hall.Number, hall.transform.position, "AidKit_Small", "b7c0a2f4-1e1d-4c3a-9f7e-0d5b8a6c2e11" }, P2C.ReOptsAll, P2C.CommonSendOpts);
        Frames(2);
        Assert.Contains(Object.FindObjectsOfType<PickableObject>(), p => p.name.StartsWith("DroppedItem"));

        PhotonNetwork.RaiseEvent((byte)PUN2CustomEvents.Win, null, P2C.ReOptsAll, P2C.CommonSendOpts);
        Frames(2);
        // The Win event alone takes the client out of the room, before the win screen is used.
        Assert.False(PhotonNetwork.InRoom);
        Assert.Null(Run("click MultiplayerWin/Content/MultiplayerMenu"));
        Seconds(1);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        // Leaving the game returns the connection to the lobby, not to a disconnect.
        Assert.Equal("P2CInLobby", P2C._connectionState);
        Assert.True(Shown(Canvas + "MultiplayerFirstMenu"));
    }

    // with no game to join, a random join fails back to the start screen; a game left a moment ago is listed
    // and joined by its name; the pause menu's Main menu leaves it for the main menu
    [Fact]
    public void JoinScreenJoinsAListedGameAndFailsWithoutOne()
    {
        ToMultiplayerStart();
        Run("click JoinGame");
        Run("click RandomGame");
        // No game exists yet, so the random join fails and the start screen shows again.
        Seconds(0.5f);
        Assert.True(Shown(Canvas + "MultiplayerStart"));
        Assert.False(PhotonNetwork.InRoom);

        CreateCoopGame();
        var game = PhotonNetwork.CurrentRoom.Name;
        P2C.LeaveGameToMenu();
        Seconds(1);
        Run("click Multiplayer");
        Run("click Play");
        Run("click JoinGame");
        Assert.Null(Run("click " + game));
        Assert.Equal(new[] { "P2CJoinGame", "P2CInGame" }, ConnectionStates(0.5f));
        CloseLoadingScreen(1);
        Assert.Equal(game, PhotonNetwork.CurrentRoom.Name);
        Assert.Equal(GameplaySceneLoadMode.Multiplayer, ZoneManager.sceneLoadMode);

        Run("key Escape");
        Assert.Null(Run("click Pause/Content/MainMenu"));
        // Yes confirms leaving the game; the main menu loads within 3 s.
        Assert.Null(Run("click Yes"));
        Seconds(3);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.False(PhotonNetwork.InRoom);
    }
}
