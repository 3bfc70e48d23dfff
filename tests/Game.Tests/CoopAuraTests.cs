using System.Linq;
using AsusAuraEffects;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

public class CoopAuraTests : GameTest
{
    readonly ITestOutputHelper o;
    public CoopAuraTests(ITestOutputHelper o) { this.o = o; }

    static uint[] Keys => AsusAuraController.auraService.Devices[0].Lights;
    string Row(int y) => string.Join(" ", Enumerable.Range(0, 24).Select(x => Keys[y * 24 + x].ToString("X6")));

    [Fact]
    public void Explore()
    {
        SceneManager.LoadScene("MainMenu");
        Frames(2);
        var aura = AsusAuraController.Instance;
        o.WriteLine($"{aura.IsActive} {AsusAuraController.isPerKeyKeyboard} {AsusAuraController.isDevices} {AsusAuraController.auraService.InSDKMode}");
        o.WriteLine(Row(0));
        aura.ProgressBar(Color.red);
        for (int i = 0; i < 8; i++) { Seconds(0.05f); o.WriteLine(Row(2)); }
        aura.AllowPermanentEffects();
        aura.CircleFillFromOutside(50, Color.red);
        Frames(3);
        for (int y = 0; y < 6; y++) o.WriteLine(Row(y));
        aura.LightFlash(Color.white);
        for (int i = 0; i < 8; i++) { Seconds(0.1f); o.WriteLine(Row(0)); }
        aura.LoadGif("a.gif");
        Seconds(0.5f);
        var kb = AsusAuraController.auraService.Devices[0];
        o.WriteLine(string.Join(",", kb.AnimationLayers) + " " + kb.AnimationFrame);
        aura.GameOverOfDamage(Color.red);
        for (int i = 0; i < 10; i++) { Seconds(0.4f); o.WriteLine(Row(0)); }
    }
}
