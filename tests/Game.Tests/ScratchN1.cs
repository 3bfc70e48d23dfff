using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;
public class ScratchN1 : FreshGameTest
{
    readonly ITestOutputHelper o;
    public ScratchN1(ITestOutputHelper o) { this.o = o; }
    [Fact]
    public void Explore()
    {
        ToMainMenu();
        o.WriteLine("p2c " + (PUN2Controller.Instance != null));
        o.WriteLine(Run("click Multiplayer") ?? "clicked");
        Seconds(1);
        o.WriteLine("" + UIScreenManager.Instance.currentScreenName);
        if (PUN2Controller.Instance == null) return;
        var p2c = PUN2Controller.Instance;
        p2c.SetInMenuState();
        Seconds(1);
        o.WriteLine(p2c._connectionState);
        p2c.CreateAndJoinGame(ok => { o.WriteLine("cb " + ok); if (ok) SceneLoader.LoadGamePlayScene(); });
        for (int i = 0; i < 10; i++) { Seconds(0.5f); o.WriteLine($"{p2c._connectionState} {SceneManager.GetActiveScene().name} {ZoneManager.sceneLoadMode} player={PlayerManager.instancePlayer} ev={p2c.eventsOn}"); }
    }
}
