using System.IO;
using System.Linq;
using InventorySystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// a new mission in the test zone; the player stands in its first room, whose chest, altar,
// storage and shop are the zone's objects
public class ItemsTests : GameTest
{
    static string[] Bag(UnitPlayer p) => p.inventory.Bag.slots.Where(s => s.IsBusy).Select(s => s.Item.data.Id + " x" + s.Item.amount).ToArray();

    // walks up to a thing (holding the move keys) and presses the use key
    static void UseAt(Vector3 target)
    {
        WalkTo(target, () => Vector2.Distance(Player.transform.position, target) <= 0.2f, 300);
        Press("E");
    }

    string Saves() => string.Concat(Directory.GetFiles(DataPath, "*_PlayerProfile.conf", SearchOption.AllDirectories).Select(File.ReadAllText));

    // building the zone filled its chest with loot, money and intelligence; the player walks to it, opens it
    // with the use key and picks up all that falls out: items to the inventory (recipes learnt), money, intelligence.
    [Fact]
    public void ChestLootIsPickedUp()
    {
        var p = PlayNewMission();
        var chest = Object.FindObjectOfType<Chest>();
        var loot = chest.ZoneItems.Select(i => DataBaseManager.GetItem(i.id)).ToArray();
        (int money, int intelligence) = (chest.moneyAmount, chest.intelligenceAmount);
        Assert.NotEmpty(loot);
        Assert.True(money > 0 && intelligence > 0);

        UseAt(chest.transform.position);
        Assert.True(chest.open);
        Seconds(1);
        foreach (var item in Object.FindObjectsOfType<PickableObject>()) UseAt(item.transform.position);

        Assert.Empty(Object.FindObjectsOfType<PickableObject>());
        Assert.All(loot, i => Assert.True(p.inventory.HasItem(i.Id) || PlayerProfileController.HasBlueprint(i.Id, i.Type), i.Id));
        Assert.Equal((money, intelligence), (p.resources.Money, p.resources.Intelligence));
    }

    // a chest's loot falls where the zone's seed puts it, and with the same ids, whether or not the altar was used first
    [Fact]
    public void ChestDropFollowsTheZoneSeed()
    {
        var zgm = Resources.Load<GameObject>("Zones/ZoneGeneration").GetComponentInChildren<ZoneGeneration.ZoneGenerationManager>();
        (zgm.useSeed, zgm.seed) = (true, 8);
        string OpenChest(bool altarFirst)
        {
            PlayNewMission();
            if (altarFirst) UseAt(Object.FindObjectOfType<Altar>().transform.position);
            var altarDrops = Object.FindObjectsOfType<PickableObject>();
            var chest = Object.FindObjectOfType<Chest>().transform.position;
            UseAt(chest);
            Seconds(1);
            return string.Join(";", Object.FindObjectsOfType<PickableObject>().Except(altarDrops).Select(d => d.guid + " " + (d.transform.position - chest)));
        }
        Assert.Equal(OpenChest(false), OpenChest(true));
    }

    // the belt key uses an aid kit (heals, one fewer). The inventory opens on its key from the battle screen (the pad
    // reaches the bag's third slot); there the Apply key (Return) takes the chosen hat off into the bag and puts it on
    // again, the health limit following; Escape goes back to the battle.
    [Fact]
    public void BeltAndInventoryScreen()
    {
        var p = PlayNewMission();
        var stats = p.playerStatsManager;
        Assert.Equal("successful", Run("add_item AidKit_Small,AidKit_Small,Leather Hat"));
        var belt = p.inventory.Equip.beltSlots[0];
        stats.AddStatValue(UnitStat.Health, -50);
        float hurt = stats.health.Value;
        Run("key Alpha1");
        Frames(1);
        Assert.Equal(hurt + 25, stats.health.Value);
        Assert.Equal(1, belt.Item.amount);

        float limit = stats.healthLimit.Value;
        Run("key I");
        Assert.Equal(UIScreenName.Inventory, GameplayUIManager.Inst.currentScreenName);
        for (int i = 0; i < 4; i++) Run("pad DPadRight"); // from the weapon over the second weapon into the bag's grid
        Assert.Same(GameObject.Find("GameplayUI/Canvas/Inventory/Content/Bag").transform.GetChild(2).gameObject, EventSystem.current.currentSelectedGameObject);
        Assert.Null(Run("click Inventory/Content/Equip/Head/ItemSlot(Clone)"));
        Run("key Return");
        Frames(1);
        Assert.Equal(new[] { "Leather Hat x1" }, Bag(p));
        Assert.Equal(limit - 10, stats.healthLimit.Value);
        Assert.Null(Run("click Inventory/Content/Bag/ItemSlot(Clone)"));
        Run("key Return");
        Frames(1);
        Assert.Empty(Bag(p));
        Assert.Equal(limit, stats.healthLimit.Value);
        Run("key Escape");
        Assert.Equal(UIScreenName.Battle, GameplayUIManager.Inst.currentScreenName);

        // a picked-up stack that overflows two part stacks keeps the rest in a free slot
        var leather = DataBaseManager.GetItem("Scraps of leather");
        p.inventory.Bag.slots[0].SetItem(new SlotItem(leather, 40));
        p.inventory.Bag.slots[1].SetItem(new SlotItem(leather, 40));
        Assert.True(ItemActionManager.TryAddItem(new SlotItem(leather, 50)));
        Assert.Equal(new[] { "Scraps of leather x50", "Scraps of leather x50", "Scraps of leather x30" }, Bag(p));
    }

    // the zone's storage opens with the use key; the Apply key moves the chosen ring from the bag to the base
    // storage, and closing saves the game and spends the storage (still spent after a zone save and Continue).
    // Arriving in the save room recycles the leather of the bag into the storage's resources.
    [Fact]
    public void StorageAndRecycling()
    {
        var p = PlayNewMission();
        Run("add_item Gold Ring,Scraps of leather,Scraps of leather");
        var box = Object.FindObjectOfType<DisposableStorage>();
        UseAt(box.transform.position);
        Assert.Equal(UIScreenName.Storage, GameplayUIManager.Inst.currentScreenName);
        Assert.Null(Run("click StorageTV/Content/Inventory/Bag/ItemSlot(Clone)"));
        Run("key Return");
        Run("key Escape");
        Assert.True(PlayerInventoryManager.GetCurrentStorageInventory().ContainItem("Gold Ring"));
        Assert.Equal(new[] { "Scraps of leather x2" }, Bag(p));
        Assert.False(box.gameObject.activeSelf);
        Assert.Contains("Gold Ring", Saves());
        Run("save_zone_progress");
        MissionController.ContinueMission();
        CloseLoadingScreen();
        Assert.False(Player.currentRoom.GetComponentInChildren<DisposableStorage>(true).gameObject.activeSelf);

        Run("zone_completed");
        Seconds(3);
        Run("key Return");
        Seconds(1);
        Assert.Equal(2, PlayerInventoryManager.GetCurrentStorageInventory().GetResources().leather.Value);
        Assert.Empty(Bag(Player));
        Assert.Contains("\"Scraps of leather\",\"amount\":2", Saves());
    }

    // the pistol blueprint takes a frame, a barrel and a magazine; the gun gets the blank's stats plus the parts'.
    // Without its main part the blueprint cannot be assembled.
    [Fact]
    public void GunFromParts()
    {
        GameInitializer.InitGame();
        var bp = (RangedWeaponBlueprint)DataBaseManager.GetItem("Pistol Blueprint");
        var parts = new[] { "Pistol Frame", "Long Barrel", "Drum Magazine" }.Select(id => (WeaponPart)DataBaseManager.GetItem(id)).ToArray();
        Assert.True(WeaponPartTools.CanAssembleWeaponFromBlueprint(bp, parts));
        Assert.False(WeaponPartTools.CanAssembleWeaponFromBlueprint(bp, parts.Skip(1).ToArray()));

        var gun = WeaponPartTools.GetWeaponFromParts(bp, parts).weaponParams;
        Assert.Equal(12, gun.GetParamValueByType(WeaponStatType.MagazineSize));
        Assert.Equal(9, gun.GetParamValueByType(WeaponStatType.ShotRange));
        Assert.Equal(2, gun.GetParamValueByType(WeaponStatType.RateOfFire));
        Assert.Equal(10, gun.GetParamValueByType(WeaponStatType.Damage));
    }

    // the zone's shop opens with the use key; it sells at the item's value (not without the money for it: the price
    // shows red), 10 % less to a player wearing the leather coat, and buys a ring from the bag at half its value.
    [Fact]
    public void ShopBuysAndSells()
    {
        var p = PlayNewMission();
        UseAt(Object.FindObjectOfType<ShopInZone>().transform.position);
        var stock = Object.FindObjectOfType<UIShopSlotItem>();
        int value = stock.Item.data.moneySellValue;
        Run("click ShopSlot(Clone)/Buy");
        Assert.False(p.inventory.HasItem(stock.Item.data.Id));
        Assert.Equal(Color.red, stock.priceView.color);

        Run("add_money 100");
        Run("click ShopSlot(Clone)/Buy");
        Assert.Equal(100 - value, p.resources.Money);
        Assert.True(p.inventory.HasItem(stock.Item.data.Id));

        Run("click ShopTV/Content/Quit");
        Run("add_item Leather Coat,Gold Ring");
        Run("key E");
        Run("click ShopSlot(Clone)/Buy");
        Assert.Equal(100 - value - (int)(value * 0.9f), p.resources.Money);

        var ring = Object.FindObjectsOfType<UISlotItem>().First(s => s.slot.Item?.data.Id == "Gold Ring");
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(ring.gameObject);
        Run("click ShopTV/Content/Sell");
        Assert.Equal(100 - value - (int)(value * 0.9f) + 55, p.resources.Money);
        Assert.DoesNotContain("Gold Ring x1", Bag(p));
    }

    // the zone's altar, used with the use key, puts its curse on the player (25 off the health limit) and drops
    // one of its rewards; the player still bears the curse in the next zone (the save room).
    [Fact]
    public void AltarCursesAndRewards()
    {
        var p = PlayNewMission();
        float limit = p.playerStatsManager.healthLimit.Value;
        var altar = Object.FindObjectOfType<Altar>();
        UseAt(altar.transform.position);
        Frames(2);

        Assert.True(altar.isActivate);
        Assert.True(p.GetEffectManager().IsGlobalEffect(GlobalEffectName.CthulhuCurse));
        Assert.Equal(limit - 25, p.playerStatsManager.healthLimit.Value);
        Assert.Contains(Object.FindObjectOfType<PickableObject>().itemObj.item.data.Id, new[] { "Leather Coat", "Gold Ring" });

        Assert.Equal("", Run("zone_completed"));
        CloseLoadingScreen();
        Assert.Equal("Zones/SaveRoom/SaveRoom", ZoneManager.Instance.ZoneConfig.path);
        Assert.True(Player.GetEffectManager().IsGlobalEffect(GlobalEffectName.CthulhuCurse));
        Assert.Equal(limit - 25, Player.playerStatsManager.healthLimit.Value);
    }
}
