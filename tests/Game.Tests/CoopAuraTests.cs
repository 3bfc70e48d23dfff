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
    /// <summary>
    /// Relies on the keyboard being the first device listed and the strip the second.
    /// </summary>
    static AsusAuraDevice Keyboard => AsusAuraController.auraService.Devices[0];
    static AsusAuraDevice Strip => AsusAuraController.auraService.Devices[1];
    /// <summary>
    /// Lights run row by row: on a keyboard 20 wide, key (3, 2) is light 43.
    /// </summary>
    static uint Key(int x, int y) => Keyboard.Lights[y * Keyboard.Width + x];
    /// <summary>
    /// Lights read as 0xRRGGBB (the violet (35, 0, 67) is 0x230043), so this means red at least 192
    /// with no green or blue: 0xC00000 passes, 0x990000 does not.
    /// </summary>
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

    // a connection lost in the game waits 2 s, connects again, joins the same game and reloads the zone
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
        // The reload destroyed the old player; Unity's == counts a destroyed object as null, which
        // Assert.Null, comparing references, would miss.
        Assert.True(player == null);
        Assert.NotNull(Player);
        Assert.True(P2C.eventsOn);
    }

    // the menu's Aura controller finds the per-key keyboard and the strip and takes them over; each time the main
    // menu shows, every light flashes the menu's violet (35, 0, 67) and goes dark again; a GIF in the game folder plays
    [Fact]
    public void MenuFlashesEveryDeviceAndAGifPlaysFromTheGameFolder()
    {
        ToMainMenu();
        var aura = AsusAuraController.Instance;
        Assert.True(aura.IsActive && AsusAuraController.isPerKeyKeyboard && AsusAuraController.isDevices);
        Run("click Options");
        Run("key Escape"); // back to the main menu
        Seconds(0.25f);
        Assert.Equal(0x230043u, Key(0, 0));
        Assert.Equal(0x230043u, Strip.Lights[7]);
        Seconds(0.5f);
        // 0.75 s after the menu showed, the flash is over.
        Assert.Equal(0u, Key(10, 3));

        Directory.CreateDirectory(Path.Combine(DataPath, "Aura"));
        File.WriteAllBytes(Path.Combine(DataPath, "Aura", "menu.gif"), System.Convert.FromBase64String("R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7"));
        aura.LoadGif("Aura/menu.gif");
        Seconds(0.5f);
        // The path given relative to the game folder comes back joined to Application.dataPath
        // with a slash.
        Assert.Equal(new[] { Application.dataPath + "/Aura/menu.gif" }, Keyboard.AnimationLayers);
    }

    // a zone's loading fills every light with dark violet; in play a hit flashes every device red, then the keyboard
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
        // With 40 of 100 left, an edge key shows 0x990000 while the centre key (12, 3) is dark.
        Assert.Equal(0x990000u, Key(0, 0));
        Assert.Equal(0u, Key(12, 3));

        Hit(Player, 1000);
        Seconds(0.6f);
        Assert.True(Keyboard.Lights.All(l => l == 0xFF0000u));
        Seconds(3.5f);
        Assert.True(Keyboard.Lights.All(l => l == 0u));
    }
}
