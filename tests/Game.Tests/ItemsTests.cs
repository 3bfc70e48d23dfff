using UnityEngine;
using Xunit;

public class ItemsTests : GameTest
{
    [Fact]
    public void GunBenchMergesPartStats()
    {
        GameInitializer.InitGame();
        var gun = WeaponPartTools.GetWeaponFromParts("Pistol Blueprint", new[] { "Pistol Frame", "Long Barrel", "Drum Magazine" });
        var p = gun.weaponParams;
        Assert.Equal(12, p.GetParamValueByType(WeaponStatType.MagazineSize));
        Assert.Equal(9, p.GetParamValueByType(WeaponStatType.ShotRange));
        Assert.Equal(2, p.GetParamValueByType(WeaponStatType.RateOfFire));
        Assert.Equal(10, p.GetParamValueByType(WeaponStatType.Damage));
    }
}
