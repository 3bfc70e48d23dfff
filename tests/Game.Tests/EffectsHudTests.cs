using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

public class EffectsHudTests : FreshGameTest
{
    readonly ITestOutputHelper o;
    public EffectsHudTests(ITestOutputHelper o) { this.o = o; }

    static void ToZone()
    {
        ToMainMenu();
        Run("click NewStory");
        Run("click StartGame");
        Seconds(10);
        Run("key Return");
        Seconds(1);
    }

    static string Text(string path) => GameObject.Find(path)?.GetComponent<UIText>()?.text;

    [Fact]
    public void Explore2()
    {
        ToZone();
        var p = PlayerManager.instancePlayer;
        const string H = "GameplayUI/Canvas/Battle/HealthFlask/Text";
        o.WriteLine("health " + Text(H));
        o.WriteLine("add " + Run("add_item AidKit_Small"));
        Frames(2);
        o.WriteLine(Run("key Alpha1") ?? "-"); Frames(3);
        o.WriteLine("after aid health " + Text(H) + " hp " + p.playerStatsManager.health.Value);
        var cam = Camera.main; var cm = CameraManager.Instance;
        p.SetDamage(new Damage { type = DamageType.Physical, value = 10 }, p.transform.position);
        Frames(2);
        o.WriteLine($"hit: health {Text(H)} cam local {cam.transform.localPosition}");
        Seconds(0.5f);
        o.WriteLine($"later: cam local {cam.transform.localPosition}");
        Config.debug.OpenWorldMap = true;
        try {
            Run("key M"); Frames(2);
            o.WriteLine("screen " + GameplayUIManager.Inst.currentActiveelement + " map shown " + (GameObject.Find("GameplayUI/Canvas/WorldMap") != null) + " item " + (GameObject.Find("GameplayUI/Canvas/WorldMap/Content/Items/TestZone") != null));
            Run("key Return"); Frames(2);
            o.WriteLine("selected " + UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject + " zone " + Text("GameplayUI/Canvas/WorldMap/Content/Panel/ZoneName"));
            o.WriteLine("go " + (Run("click Go") ?? "-")); Frames(2);
            o.WriteLine("request " + Text("UIRequestScreen(Clone)/Window/Text"));
            o.WriteLine("yes " + (Run("click Yes") ?? "-"));
            Seconds(3);
            o.WriteLine("scene " + SceneManager.GetActiveScene().name + " zone " + MissionController.currentMission.zoneList.CurrentZone.name);
        } finally { Config.debug.OpenWorldMap = false; }
        p.playerStatsManager.AddStatValue(UnitStat.Health, -1000);
        Frames(2);
        o.WriteLine($"dead {p.isDead} size {cam.orthographicSize}"); Seconds(1.2f);
        o.WriteLine($"dead {p.isDead} size {cam.orthographicSize} screen {GameplayUIManager.Inst.currentActiveelement}");
    }

    [Fact]
    public void Explore()
    {
        ToZone();
        var p = PlayerManager.instancePlayer;
        o.WriteLine($"scene {SceneManager.GetActiveScene().name} player {p} state {p?.currentState} screen {GameplayUIManager.Inst?.currentActiveelement}");
        o.WriteLine($"health {Text("GameplayUI/Canvas/Battle/HealthFlask/Text")} ammo {Text("GameplayUI/Canvas/Battle/Ammo/View/Text")} armor {Text("GameplayUI/Canvas/Battle/ArmorFlask/Text")}");
        var cm = CameraManager.Instance; var cam = Camera.main;
        o.WriteLine($"cam root {cm?.transform.position} cam local {cam?.transform.localPosition} size {cam?.orthographicSize} player pos {p?.transform.position} follow {!cm?.isNotFollowToPlayer}");
        var stats = p.playerStatsManager;
        o.WriteLine($"speed {stats.GetStatTotalValue(UnitStat.MovementSpeed)} hp {stats.GetStatTotalValue(UnitStat.Health)}");
        o.WriteLine("weapon " + p.rangedWeapon + " item " + p.ActiveWeaponItem?.data?.Id + " ammo " + p.ActiveWeaponItem?.state?.ammoResidual);
        Input.SetKey(KeyCode.D, true); Seconds(2); Input.SetKey(KeyCode.D, false); Frames(2);
        o.WriteLine($"after walk: cam root {cm?.transform.position} player pos {p?.transform.position} follow {!cm?.isNotFollowToPlayer} room {ZoneManager.Instance.actualLocation?.GetBoundsForCameraWC().left},{ZoneManager.Instance.actualLocation?.GetBoundsForCameraWC().right} adjust {ZoneManager.Instance.actualLocation?.AdjustCamera}");
        var st = p.playerStatsManager;
        p.SetEffect(new EffectFactory { effectType = SpecialEffectType.ModifyStat, stat = UnitStat.MovementSpeed, value = 2, duration = 3 }.GetEffect(), p.transform.position);
        Frames(2);
        o.WriteLine($"buff: speed {st.GetStatTotalValue(UnitStat.MovementSpeed)} effects {p.GetEffectManager().GetAllEffects().Count}");
        Seconds(3.2f);
        o.WriteLine($"after: speed {st.GetStatTotalValue(UnitStat.MovementSpeed)} effects {p.GetEffectManager().GetAllEffects().Count}");
        p.effectImmunity = EffectImmunity.Stun;
        p.SetEffect(new EffectFactory { effectType = SpecialEffectType.Stun, duration = 2 }.GetEffect(), p.transform.position);
        Frames(2);
        o.WriteLine($"stun immune: frozen {p.isFrozen} effects {p.GetEffectManager().GetAllEffects().Count}");
        p.effectImmunity = EffectImmunity.None;
        p.SetEffect(new EffectFactory { effectType = SpecialEffectType.Stun, duration = 2 }.GetEffect(), p.transform.position);
        Frames(2);
        o.WriteLine($"stun: frozen {p.isFrozen} effects {p.GetEffectManager().GetAllEffects().Count}");
        Seconds(2.2f);
        o.WriteLine($"stun after: frozen {p.isFrozen} effects {p.GetEffectManager().GetAllEffects().Count}");
        var c = new GlobalEffectsContainer { name = GlobalEffectName.DagonCurse, effects = new[] { new EffectFactory { effectType = SpecialEffectType.ModifyStat, stat = UnitStat.Sight, value = -1 } } };
        float sight = st.GetStatTotalValue(UnitStat.Sight);
        p.SetEffect(c.GetCopy(), p.transform.position);
        Seconds(1);
        o.WriteLine($"curse: sight {sight} -> {st.GetStatTotalValue(UnitStat.Sight)} global {p.GetEffectManager().IsGlobalEffect(GlobalEffectName.DagonCurse)}");
        o.WriteLine("enemies " + string.Join(",", Object.FindObjectsOfType<UnitEnemy>().Select(e => e.name)));
    }
}
