using System.IO;
using System.Linq;
using AsusAuraEffects;
using AsusAuraWrapper;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CoopAuraTests : GameTest
{
    static AsusAuraDevice Keyboard => AsusAuraController.auraService.Devices[0];
    static AsusAuraDevice Strip => AsusAuraController.auraService.Devices[1];
    static uint Key(int x, int y) => Keyboard.Lights[y * Keyboard.Width + x];
    static bool BrightRed(uint light) => light >= 0xC00000 && (light & 0xFFFF) == 0;

    // the menu's multiplayer screens: connect, pick the Professor, create a game (loaded when it is joined)
    static void StartCoopGame()
    {
        ToLobby();
        Run("click Character");
        Assert.Null(Run("click Item 1: Professor"));
        Run("click Play");
        CreateCoopGame();
    }

    // K1: a created game is joined and the zone is played in multiplayer mode; the enemies' ownership events make this
    // client the Hall enemy's owner and a KillEnemy event kills it; another player's drop event drops the item here;
    // leaving goes back to the menu and the lobby
    [Fact]
    public void CoopGameRunsTheZoneWithItsEvents()
    {
        StartCoopGame();
        Assert.Equal("P2CInGame", P2C._connectionState);
        Assert.Equal(GameplaySceneLoadMode.Multiplayer, ZoneManager.sceneLoadMode);
        Assert.Equal(0, PhotonNetwork.CurrentRoom.CustomProperties["ZoneIdx"]);
        Assert.True(P2C.eventsOn);
        Assert.Equal("Professor", Player.name.Replace("(Clone)", ""));

        var hall = ZoneManager.Instance.roomCatalog[1];
        ZoneManager.Instance.JumpToRoom(hall);
        Seconds(2);
        var enemy = hall.enemyList[0];
        PUN2Controller.enemyEvents.RaiseKillEnemyEvent(enemy.Guid, hall.Number);
        Frames(2);
        Assert.True(enemy.isDead);

        PhotonNetwork.RaiseEvent((byte)PUN2CustomEvents.PlayerDropsItem,
            new object[] { hall.Number, hall.transform.position, "AidKit_Small", "b7c0a2f4-1e1d-4c3a-9f7e-0d5b8a6c2e11" }, P2C.ReOptsAll, P2C.CommonSendOpts);
        Frames(2);
        Assert.Contains(Object.FindObjectsOfType<PickableObject>(), p => p.name.StartsWith("DroppedItem"));

        P2C.LeaveGameToMenu();
        Assert.Equal(new[] { "P2CLeavingGame", "P2CWaitBeforeJoinLobby", "P2CJoiningLobby", "P2CInLobby" }, ConnectionStates(2));
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.False(PhotonNetwork.InRoom);
    }

    // K1: a connection lost in the game waits 2 s, connects again, joins the same game and reloads the zone
    [Fact]
    public void LostConnectionRejoinsTheSameGame()
    {
        StartCoopGame();
        var game = PhotonNetwork.CurrentRoom.Name;
        var player = Player;
        PhotonNetwork.SimulateDisconnect(Photon.Realtime.DisconnectCause.ClientTimeout);
        Assert.Equal(new[] { "P2CInGame", "P2CWaitBeforeReconnect", "P2CConnectingToServer", "P2CWaitBeforeJoinLobby",
            "P2CJoiningLobby", "P2CJoinByNameOrCreateGame", "P2CInGame" }, ConnectionStates(3)); // InLobby goes on in its first frame
        Assert.Equal(game, PhotonNetwork.CurrentRoom.Name);
        CloseLoadingScreen(1);
        Assert.True(player == null);
        Assert.NotNull(Player);
        Assert.True(P2C.eventsOn);
    }

    // R1: the menu's Aura controller finds the per-key keyboard and the strip and takes them over; each time the main
    // menu shows, every light flashes the menu's violet (35, 0, 67) and goes dark again; a GIF in the game folder plays
    [Fact]
    public void MenuFlashesEveryDeviceAndAGifPlaysFromTheGameFolder()
    {
        ToMainMenu();
        var aura = AsusAuraController.Instance;
        Assert.True(aura.IsActive && AsusAuraController.isPerKeyKeyboard && AsusAuraController.isDevices);
        Assert.True(AsusAuraController.auraService.InSDKMode);
        Run("click Options");
        Run("key Escape"); // back to the main menu
        Seconds(0.25f);
        Assert.Equal(0x230043u, Key(0, 0));
        Assert.Equal(0x230043u, Strip.Lights[7]);
        Seconds(0.5f);
        Assert.Equal(0u, Key(10, 3));

        Directory.CreateDirectory(Path.Combine(DataPath, "Aura"));
        File.WriteAllBytes(Path.Combine(DataPath, "Aura", "menu.gif"), System.Convert.FromBase64String("R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7"));
        aura.LoadGif("Aura/menu.gif");
        Seconds(0.5f);
        Assert.Equal(new[] { Application.dataPath + "/Aura/menu.gif" }, Keyboard.AnimationLayers);
        Assert.InRange(Keyboard.AnimationFrame, 5, 20);
    }

    // R1: a zone's loading fills every light with dark violet; in play a hit flashes every device red, then the keyboard
    // shows the health lost closing in from its edges (60 of 100 lost: edges lit, centre dark); death plays the game over
    [Fact]
    public void LoadingHealthHitsAndDeathLightTheDevices()
    {
        ClickNewStory();
        Seconds(3);
        Assert.True(Keyboard.Lights.All(l => l == 0x230043u) && Strip.Lights.All(l => l == 0x230043u));
        Run("key Return");
        Seconds(1);

        Hit(Player, 10); // the story starts at 50 of 100
        Seconds(0.3f);
        Assert.True(BrightRed(Key(12, 3)) && BrightRed(Strip.Lights[0]));
        Seconds(0.5f);
        Assert.Equal(0x990000u, Key(0, 0));
        Assert.Equal(0u, Key(12, 3));

        Hit(Player, 1000);
        Seconds(0.6f);
        Assert.True(Keyboard.Lights.All(l => l == 0xFF0000u));
        Seconds(3.5f);
        Assert.True(Keyboard.Lights.All(l => l == 0u));
    }
}
