using System;
using System.Linq;
using InventorySystem;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The save room (the ship) after a zone: a mission started there from the profile; its objects are used with the use
// key and open the base's screens.
public class SaveRoomTests : GameTest
{
    /// <summary>
    /// Each busy slot appears as "id xamount" in slot order. For example, two scraps show as
    /// "Scraps of leather x2".
    /// </summary>
    static string[] Bag(UnitPlayer p) => p.inventory.Bag.slots.Where(s => s.IsBusy).Select(s => s.Item.data.Id + " x" + s.Item.amount).ToArray();

    /// <summary>
    /// Storage entries are ids only, since the amounts are not checked here.
    /// </summary>
    static string[] Stored() => PlayerInventoryManager.GetCurrentStorageInventory().slots.Where(s => s.IsBusy).Select(s => s.Item.data.Id).ToArray();

    // a mission in the save room, the profile changed by setup; the player stands in the ship, back from the test
    // zone where the main story started
    static UnitPlayer PlayInSaveRoom(Action<PlayerProfileData> setup = null)
    {
        var p = PlayNewMission(CharacterType.Detective, profile =>
        {
            // The mission's zone list holds only the safe zone, so the mission starts in the ship.
            profile.mission = new PlayerProfileMission(new ZoneList(ZonesManager.SafeZone));
            setup?.Invoke(profile);
        });
        // This runs after the mission has started, so the main story is active as it would be
        // after the test zone.
        PlayerProfileController.AddActiveEvent("MainStory", "FindTheArchive", false);
        return p;
    }

    static void Give(PlayerProfileData profile, params string[] ids)
    {
        // Only the selected character's bag is filled. First throws if that character has no
        // entry.
        var inventory = profile.characters.First(c => c.character == profile.profileSettings.characterSelected).inventory;
        // The bag is replaced outright, and index i keeps the slots in argument order.
        inventory.bag = ids.Select((id, i) => new ItemInventoryData(id) { index = i }).ToArray();
    }

    // walks up to the save room's object of that name and presses the use key
    static void Use(string name)
    {
        var target = GameObject.Find(name).transform.position;
        // Walks until within 0.2 of the object and gives up after 600 frames. The use key is
        // pressed either way.
        WalkTo(target, () => Vector2.Distance(Player.transform.position, target) <= 0.2f, 600);
        Press("E");
    }

    // a click on a slot of the screen that holds that item
    static void ClickSlot(string screen, string itemId)
    {
        // Only a slot under that screen's transform counts, because the same item can show on
        // several screens. First throws if none holds it.
        var slot = UnityEngine.Object.FindObjectsOfType<UISlotItem>().First(s => s.slot.Item?.data.Id == itemId && s.GetComponentsInParent<Transform>().Contains(GameObject.Find(screen).transform));
        // The click is sent to the slot directly rather than through the mouse position.
        ExecuteEvents.Execute(slot.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }

    // the home storage (on its TV) takes two items from the bag (Return) and gives one back; closing saves the
    // storage and the bag (Continue has them). The map table marks the map as checked and opens the world map, which
    // travels to the test zone, whose map marks the tracked quest's lever and the chest; back in the ship (pause, Save
    // room) the storage opens again with the items still there.
    [Fact]
    public void HomeStorageKeepsItems()
    {
        var p = PlayInSaveRoom(profile => Give(profile, "Gold Ring", "Leather Hat"));
        Use("HomeStorage(Clone)");
        Assert.Equal(UIScreenName.Storage, GameplayUIManager.Inst.currentScreenName);
        Assert.True(UIStorageTVFrame.Inst.isActive);
        ClickSlot("StorageTV/Content/Inventory", "Gold Ring");
        Press("Return");
        ClickSlot("StorageTV/Content/Inventory", "Leather Hat");
        Press("Return");
        ClickSlot("StorageTV/Content/Storage", "Gold Ring");
        Press("Return");
        Run("key Escape");
        // The storage already holds the two aid kits. The ring went in and came back out, so only
        // the hat was added.
        Assert.Equal(new[] { "AidKit_Big", "AidKit_Small", "Leather Hat" }, Stored());
        Assert.Equal(new[] { "Gold Ring x1" }, Bag(p));
        MissionController.ContinueMission();
        CloseLoadingScreen();
        // The bag is read from the new Player, because Continue makes a new player object.
        Assert.Equal(new[] { "Gold Ring x1" }, Bag(Player));

        Use("MapTable(Clone)");
        // Using the map table alone completes the hub quest, before any travel.
        Assert.True(PlayerProfileController.IsEventCompleted("Hub quests", "ExploreOffice_checkMap"));
        Assert.Equal(UIScreenName.WorldMap, GameplayUIManager.Inst.currentScreenName);
        Press("Return");
        Assert.Null(Run("click Go"));
        CloseLoadingScreen();
        Assert.Equal("TestZone", MissionController.currentMission.zoneList.CurrentZone.name);
        // Both marks must show on the zone's map once it has loaded.
        Assert.True(Shown("MiniMapQuest_Lever") && Shown("MiniMapChest_Chest"));
        Press("Escape");
        Assert.Null(Run("click SaveRoom"));
        Assert.Null(Run("click Yes"));
        Seconds(1);
        CloseLoadingScreen();
        Use("HomeStorage(Clone)");
        // The storage contents survive the trip to the zone and back.
        Assert.Equal(new[] { "AidKit_Big", "AidKit_Small", "Leather Hat" }, Stored());
        // Three busy slots under "Items" match the three stored items.
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<UISlotItem>().Count(s => s.slot.IsBusy && s.GetComponentsInParent<Transform>().Any(t => t.name == "Items")));
    }

    // an item taken from the home storage into the bag is recycled into the storage's resources; the resources
    // panel shows them on the recycler's TV, which turns on (the storage's own TV stays off)
    [Fact]
    public void RecyclerTurnsItemsIntoResources()
    {
        // The storage starts with a single stack of two scraps.
        var p = PlayInSaveRoom(profile => profile.storage.data = new[] { new ItemInventoryData("Scraps of leather") { amount = 2 } });
        Use("HomeStorage(Clone)");
        ClickSlot("StorageTV/Content/Storage", "Scraps of leather");
        Press("Return");
        Press("Escape");
        // The whole stack of two moved into the bag.
        Assert.Equal(new[] { "Scraps of leather x2" }, Bag(p));

        Use("Recycler(Clone)");
        Assert.Empty(Bag(p));
        // Two scraps of leather give 2 leather.
        Assert.Equal(2, PlayerInventoryManager.GetCurrentStorageInventory().GetResources().leather.Value);
        Assert.True(Shown("Storage/Content/Resources") && !Shown("Storage/Content/Storage"));
        Assert.Equal("2", GameObject.Find("Storage/Content/Resources/Leather/Amount").GetComponent<UIText>().text);
        // The recycler's TV turns on over two seconds.
        Seconds(2);
        Assert.True(UIRecycleFrame.Inst.isActive && !UIStorageTVFrame.Inst.isActive);
        Assert.True(GameObject.Find("RecycleTV").GetComponent<Animator>().enabled);
        Press("Escape");
        Seconds(2);
        // The TV is off two seconds after Escape.
        Assert.False(UIRecycleFrame.Inst.isActive);
    }

    // the printer opens the crafting screen on its TV; the learnt recipe, picked, is crafted from the storage's
    // leather and wool; a second one is refused for want of them; Escape turns the TV off
    [Fact]
    public void PrinterCraftsFromResources()
    {
        // There are 3 leather and 1 wool before crafting.
        var p = PlayInSaveRoom(profile => { profile.storage.resources.leather.amount = 3; profile.storage.resources.wool.amount = 1; });
        PlayerProfileController.AddBlueprint("Recipe AidKit_Small", ItemType.ItemBlueprint);
        Use("Printer(Clone)");
        Assert.Equal(UIScreenName.CraftScreen, GameplayUIManager.Inst.currentScreenName);
        Assert.True(UIPrinterFrame.Inst.isActive);
        // The recipe must be selected before Run, otherwise Run has nothing to craft.
        EventSystem.current.SetSelectedGameObject(UnityEngine.Object.FindObjectOfType<CraftRecipeTemplate>().gameObject);
        Assert.Null(Run("click PrinterTV/Content/Run"));
        Seconds(2);
        var res = PlayerInventoryManager.GetCurrentStorageInventory().GetResources();
        Assert.Equal(new[] { "AidKit_Small x1" }, Bag(p));
        // One aid kit cost 2 leather and 1 wool, going from (3, 1) to (1, 0).
        Assert.Equal((1, 0), (res.leather.Value, res.wool.Value));
        Run("click PrinterTV/Content/Run");
        Seconds(2);
        // With no wool left the second craft is refused and the bag is unchanged.
        Assert.Equal(new[] { "AidKit_Small x1" }, Bag(p));
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<UIText>(), t => t.text == Localization.LocalizationManager.GetText(118));
        Press("Escape");
        Seconds(2);
        Assert.False(UIPrinterFrame.Inst.isActive);
    }

    // the perk board opens the intelligence screen; the occult notes unlock a perk, whose Learn spends its cost in
    // intelligence; then Learn is refused while the intelligence left is short; the perk raises the health limit
    // (150 by 10 %), also after Continue
    [Fact]
    public void PerkBoardLearnsPerks()
    {
        const string perk = "Intelligence/Content/Perks/HealthLimit/";
        // The player starts with 60 intelligence.
        var p = PlayInSaveRoom(profile => { profile.intelligence = 60; Give(profile, "Occult Notes"); });
        Use("PerkBoard(Clone)");
        Assert.Equal(UIScreenName.Intelligence, GameplayUIManager.Inst.currentScreenName);
        Assert.Null(Run("click " + perk + "Locked/Unlock"));
        // Unlocking the perk uses up the occult notes.
        Assert.Empty(Bag(p));
        Assert.Null(Run("click " + perk + "Learned/Learn"));
        // Learning cost 50, taking intelligence from 60 to 10.
        Assert.Equal(10, p.resources.Intelligence);
        Run("click " + perk + "Learned/Learn");
        // With 10 left, the second Learn is refused and nothing is spent.
        Assert.Equal(10, p.resources.Intelligence);
        // The refused Learn must leave the perk at level 1.
        Assert.True(PlayerProfileController.Profile.perksSaveData.TryGetPerkLevel(UnitStat.HealthLimit, out int level) && level == 1);
        Press("Escape");
        // A health limit of 150 raised by 10 % gives 165.
        Assert.Equal(165, p.playerStatsManager.healthLimit.Value);
        MissionController.ContinueMission();
        CloseLoadingScreen();
        // The perk is saved with the profile and applies to the player made by Continue.
        Assert.Equal(165, Player.playerStatsManager.healthLimit.Value);
    }

    // the base shop (on its TV) sells for intelligence: the recipe (its second stock item) is learnt, the occult
    // notes (its first) go to the bag
    [Fact]
    public void BaseShopSellsForIntelligence()
    {
        // The player starts with 70 intelligence.
        var p = PlayInSaveRoom(profile => profile.intelligence = 70);
        Use("BaseShop(Clone)");
        Assert.True(UIShopTVFrame.Inst.isActive);
        // "Buy 2" is the second stock item, the recipe, which goes to the blueprints rather than
        // the bag.
        Assert.Null(Run("click ShopSlot(Clone)/Buy 2"));
        Assert.Null(Run("click ShopSlot(Clone)/Buy"));
        // Both purchases together cost 60, taking intelligence from 70 to 10.
        Assert.Equal(10, p.resources.Intelligence);
        Assert.Equal(new[] { "Occult Notes x1" }, Bag(p));
        Assert.True(PlayerProfileController.HasBlueprint("Recipe AidKit_Small", ItemType.ItemBlueprint));
    }

    // the character switch opens the character screen; the Professor, picked with the arrow keys and clicked,
    // replaces the Detective; Escape keeps the Professor though the Detective is selected as the screen opens; a click
    // on the Detective brings him back; the map table's Return then stays on the world map
    [Fact]
    public void CharacterSwitchChangesInvestigator()
    {
        var detective = PlayInSaveRoom();
        Use("CharacterSwitch(Clone)");
        Assert.Equal("CharacterSelect", GameplayUIManager.Inst.currentActiveelement);
        // Two presses move the selection on to the Professor.
        Press("RightArrow");
        Press("RightArrow");
        Assert.Null(Run("click CharacterSelect/Buttons/Professor"));
        Frames(2);
        Assert.IsType<Professor>(Player);
        // The Detective object was destroyed, and Unity's == reports a destroyed object as null.
        Assert.True(detective == null);
        Assert.Equal("Battle", GameplayUIManager.Inst.currentActiveelement);
        Use("CharacterSwitch(Clone)");
        // Escape leaves the Professor in play even though the Detective is selected when the
        // screen opens.
        Press("Escape");
        Frames(2);
        Assert.Equal(CharacterType.Professor, Player.charType);
        Use("CharacterSwitch(Clone)");
        Assert.Null(Run("click CharacterSelect/Buttons/Detective"));
        Frames(2);
        Assert.Equal(CharacterType.Detective, Player.charType);
        Use("MapTable(Clone)");
        // After the switches, Return on the map table must leave the world map open.
        Press("Return");
        Assert.Equal(UIScreenName.WorldMap, GameplayUIManager.Inst.currentScreenName);
    }

    // the gun bench shows on its TV; with the pistol blueprint picked, Place puts the frame, barrel and magazine
    // of the bag in the bench and the stats show what they merge to; Assemble makes the pistol; Escape turns the TV off
    [Fact]
    public void GunBenchAssemblesAPistol()
    {
        const string bench = "GunBenchTV/Content/";
        var p = PlayInSaveRoom(profile => Give(profile, "Pistol Frame", "Long Barrel", "Drum Magazine"));
        PlayerProfileController.AddBlueprint("Pistol Blueprint", ItemType.WeaponBlueprint);
        Use("GunBench(Clone)");
        // Gives the bench's TV 2.5 s to turn on before its blueprint is picked.
        Seconds(2.5f);
        EventSystem.current.SetSelectedGameObject(UnityEngine.Object.FindObjectOfType<UIWeaponBlueprintTemplate>().gameObject);
        Assert.Null(Run("click " + bench + "Place"));
        // Place moves all three parts out of the bag.
        Assert.Empty(Bag(p));
        string Stat(string name) => GameObject.Find(bench + "Stats/" + name).GetComponent<UIText>().text;
        // These are the stats the three parts merge to with this blueprint.
        Assert.Equal(new[] { "10.0", "12", "3.0" }, new[] { "Damage", "Magazine", "Range" }.Select(Stat));
        Assert.Null(Run("click " + bench + "Run"));
        // The pistol must be the only item in the bag. Single throws otherwise, and the cast
        // throws if the item is not a weapon.
        var gun = (WeaponData)p.inventory.Bag.slots.Single(s => s.IsBusy).Item.data;
        // The assembled gun has the magazine of 12 that the bench showed.
        Assert.Equal(12, gun.weaponParams.GetParamValueByType(WeaponStatType.MagazineSize));
        Press("Escape");
        Seconds(2);
        Assert.Equal("Battle", GameplayUIManager.Inst.currentActiveelement);
        Assert.False(UIGunBenchFrame.Inst.isActive);
    }
}
