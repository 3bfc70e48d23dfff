using AsusAuraEffects;
using AsusAuraWrapper;
using UnityEngine;
using Xunit;

public class CoopAuraTests : FreshGameTest
{
    static AsusAuraDevice Keyboard => AsusAuraController.auraService.Devices[0];
    static AsusAuraDevice Strip => AsusAuraController.auraService.Devices[1];
    static uint Key(int x, int y) => Keyboard.Lights[y * Keyboard.Width + x];

    // R1: the menu's Aura controller finds the per-key keyboard and the strip and takes them over; each time the main
    // menu shows, every light flashes the menu's violet (35, 0, 67) and goes dark again; a GIF plays from the game folder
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

        aura.LoadGif("Aura/menu.gif");
        Seconds(0.5f);
        Assert.Equal(new[] { Application.dataPath + "/Aura/menu.gif" }, Keyboard.AnimationLayers);
        Assert.InRange(Keyboard.AnimationFrame, 5, 20);
    }
}
