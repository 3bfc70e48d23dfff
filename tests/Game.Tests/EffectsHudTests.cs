using UnityEngine;
using Xunit;

// Status effects, camera, battle HUD, world map: in the gameplay scene of a new mission (test zone).
public class EffectsHudTests : GameTest
{
    const string Hud = "GameplayUI/Canvas/Battle/";

    static ISpecialEffect Effect(SpecialEffectType type, UnitStat stat = UnitStat.Health, float value = 0, float duration = 0) =>
        new EffectFactory { effectType = type, stat = stat, value = value, duration = duration }.GetEffect();

    /// <summary>
    /// GameObject.Find skips inactive objects, so a hidden HUD part makes this throw a
    /// NullReferenceException.
    /// </summary>
    static string Text(string path) => GameObject.Find(path).GetComponent<UIText>().text;

    // a timed buff raises the stat for its time, then ends
    [Fact]
    public void TimedEffectChangesStatThenEnds()
    {
        var player = PlayNewMission();
        var stats = player.playerStatsManager;
        float speed = stats.GetStatTotalValue(UnitStat.MovementSpeed);
        player.SetEffect(Effect(SpecialEffectType.ModifyStat, UnitStat.MovementSpeed, 2, 3), player.Center);
        Frames(2);
        Assert.Equal(speed + 2, stats.GetStatTotalValue(UnitStat.MovementSpeed));
        Seconds(3);
        Assert.Equal(speed, stats.GetStatTotalValue(UnitStat.MovementSpeed));
        Assert.Empty(player.GetEffectManager().GetAllEffects());
    }

    // a stun holds the enemy for its time; an immune enemy refuses the stun and the damage of its element
    [Fact]
    public void ImmunityStopsEffects()
    {
        PlayNewMission();
        var enemy = ToHall().enemyList[0];
        enemy.SetEffect(Effect(SpecialEffectType.Stun, duration: 2), enemy.Center);
        Frames(2);
        Assert.True(enemy.isFrozen);
        Seconds(2);
        Assert.False(enemy.isFrozen);

        // The flags combine: stun and fire are refused, while physical damage still lands.
        enemy.effectImmunity = EffectImmunity.Stun | EffectImmunity.Fire;
        float health = enemy.unitStatsManager.health.Value;
        enemy.SetEffect(Effect(SpecialEffectType.Stun, duration: 2), enemy.Center);
        enemy.SetDamage(new Damage { type = DamageType.Fire, value = 5 }, enemy.Center);
        Frames(2);
        Assert.False(enemy.isFrozen);
        Assert.Equal(health, enemy.unitStatsManager.health.Value);
        enemy.SetDamage(new Damage { type = DamageType.Physical, value = 5 }, enemy.Center);
        Frames(2);
        Assert.Equal(health - 5, enemy.unitStatsManager.health.Value);
    }

    // a global effect (a curse) holds its effects on every unit it is put on until it is removed
    [Fact]
    public void GlobalEffectReachesEveryUnit()
    {
        var player = PlayNewMission();
        var enemy = ToHall().enemyList[0];
        var curse = new GlobalEffectsContainer { name = GlobalEffectName.DagonCurse, effects = new[] { new EffectFactory { effectType = SpecialEffectType.ModifyStat, stat = UnitStat.Sight, value = -1 } } };
        var stats = new UnitStatsManager[] { player.playerStatsManager, enemy.unitStatsManager };
        var sight = System.Array.ConvertAll(stats, s => s.GetStatTotalValue(UnitStat.Sight));
        // Each unit gets its own copy, so removing the player's curse leaves the enemy's in place.
        player.SetEffect(curse.GetCopy(), player.Center);
        enemy.SetEffect(curse.GetCopy(), enemy.Center);
        // The curse is given no duration, so after 5 s it still holds.
        Seconds(5);
        for (int i = 0; i < 2; i++) Assert.Equal(sight[i] - 1, stats[i].GetStatTotalValue(UnitStat.Sight));
        player.GetEffectManager().RemoveGlobalEffect(GlobalEffectName.DagonCurse);
        Frames(2);
        Assert.Equal(sight[0], stats[0].GetStatTotalValue(UnitStat.Sight));
        Assert.Equal(sight[1] - 1, stats[1].GetStatTotalValue(UnitStat.Sight));
    }

    // the camera follows the player walking sideways and keeps him in view, shakes and glitches on a hit and
    // settles, and zooms in on his death
    [Fact]
    public void CameraFollowsShakesAndZooms()
    {
        var player = PlayNewMission();
        var root = CameraManager.Instance.transform;
        var cam = Camera.main;
        float x = root.position.x, size = cam.orthographicSize;
        Hold(KeyCode.A, 3);
        Seconds(1);
        Assert.True(root.position.x < x, "camera at " + root.position);
        // Half the view width is orthographicSize × aspect: size 5 at 16:9 gives 8.9, so the
        // player must be within 7.9 of the camera.
        Assert.True(Mathf.Abs(player.transform.position.x - root.position.x) < size * cam.aspect - 1, "player at " + player.transform.position);
        player.SetDamage(new Damage { type = DamageType.Physical, value = 5 }, player.Center);
        Frames(2);
        // The shake moves the camera off its root; the local offset returns to zero once it
        // settles.
        Assert.NotEqual(Vector3.zero, cam.transform.localPosition);
        Assert.True(cam.GetComponent<CameraFilterPack_FX_Glitch3>()._Glitch > 0);
        Seconds(0.5f);
        Assert.Equal(Vector3.zero, cam.transform.localPosition);
        Assert.Equal(0, cam.GetComponent<CameraFilterPack_FX_Glitch3>()._Glitch);
        player.SetDamage(new Damage { type = DamageType.Physical, value = 1000 }, player.Center);
        Seconds(1.5f);
        // Death halves the orthographic size, compared to 2 decimal places: size 5 gives 2.5.
        Assert.Equal(size / 2, cam.orthographicSize, 2);
    }

    // the battle HUD shows the health and the magazine and follows a hit, a heal (aid kit: +25) and a shot
    [Fact]
    public void HudFollowsHealthAndAmmo()
    {
        var player = PlayNewMission(CharacterType.Professor);
        float max = player.playerStatsManager.healthLimit.Value;
        int magazine = player.rangedWeapon.parameters.MagazineSize;
        Assert.Equal($"{max}/{max}", Text(Hud + "HealthFlask/Text"));
        Assert.Equal($"{magazine}/{magazine}", Text(Hud + "Ammo/View/Text"));
        // The HUD reads current/max; with a max of 100 it shows 60/100 after the hit and 85/100
        // after the aid kit.
        player.SetDamage(new Damage { type = DamageType.Physical, value = 40 }, player.Center);
        Frames(2);
        Assert.Equal($"{max - 40}/{max}", Text(Hud + "HealthFlask/Text"));
        Run("add_item AidKit_Small");
        Run("key Alpha1");
        Frames(2);
        Assert.Equal($"{max - 15}/{max}", Text(Hud + "HealthFlask/Text"));
        // Pressed for one frame only, so exactly one shot is fired.
        Input.SetKey(KeyCode.Mouse0, true); Frames(1); Input.SetKey(KeyCode.Mouse0, false);
        Frames(2);
        Assert.Equal($"{magazine - 1}/{magazine}", Text(Hud + "Ammo/View/Text"));
    }

    // M opens the world map once its quest is done; Return picks the next zone shown; Go leaves at once from the ship,
    // but from a zone it first warns that the progress is lost (Yes travels)
    [Fact]
    public void WorldMapTravelsToChosenZone()
    {
        PlayNewMission();
        Run("key M");
        Frames(1);
        // Before the map quest is done, M leaves the battle HUD as it is.
        Assert.Equal("Battle", GameplayUIManager.Inst.currentActiveelement);
        PlayerProfileController.AddCompletedEvent("Hub quests", "ExploreOffice_checkMap");
        Assert.StartsWith("Ship", Travel(2, true));
        Assert.Equal("SaveRoom", MissionController.currentMission.zoneList.CurrentZone.name);
        Assert.StartsWith("Entrance", Travel(1, false));
        Assert.Equal("TestZone", MissionController.currentMission.zoneList.CurrentZone.name);
    }

    // opens the world map, picks its n-th zone shown, goes there (answering Yes when asked); the room the player is in then
    static string Travel(int item, bool warned)
    {
        var player = Player;
        Run("key M");
        Frames(1);
        // Each Return steps to the next zone shown, so item counts the steps.
        for (int i = 0; i < item; i++) { Run("key Return"); Frames(1); }
        Assert.Null(Run("click Go"));
        // Run gives null when the click found its target, so a Yes to click means a warning was
        // shown.
        Assert.Equal(warned, Run("click Yes") == null);
        CloseLoadingScreen();
        // The zone load destroyed the old player; Unity's == sees that as null.
        Assert.True(player == null);
        return Player.currentRoom.Name;
    }
}
