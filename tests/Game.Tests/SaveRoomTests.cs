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
    static string[] Bag(UnitPlayer p) => p.inventory.Bag.slots.Where(s => s.IsBusy).Select(s => s.Item.data.Id + " x" + s.Item.amount).ToArray();

    static string[] Stored() => PlayerInventoryManager.GetCurrentStorageInventory().slots.Where(s => s.IsBusy).Select(s => s.Item.data.Id).ToArray();

    // a mission in the save room, the profile changed by setup; the player stands in the ship, back from the test
    // zone where the main story started
    static UnitPlayer PlayInSaveRoom(Action<PlayerProfileData> setup = null)
    {
        var p = PlayNewMission(CharacterType.Detective, profile =>
        {
            profile.mission = new PlayerProfileMission(new ZoneList(ZonesManager.SafeZone));
            setup?.Invoke(profile);
        });
        PlayerProfileController.AddActiveEvent("MainStory", "FindTheArchive", false);
        return p;
    }

    static void Give(PlayerProfileData profile, params string[] ids)
    {
        var inventory = profile.characters.First(c => c.character == profile.profileSettings.characterSelected).inventory;
        inventory.bag = ids.Select((id, i) => new ItemInventoryData(id) { index = i }).ToArray();
    }

    // walks up to the save room's object of that name and presses the use key
    static void Use(string name)
    {
        var target = GameObject.Find(name).transform.position;
        WalkTo(target, () => Vector2.Distance(Player.transform.position, target) <= 0.2f, 600);
        Press("E");
    }

    // a click on a slot of the screen that holds that item
    static void ClickSlot(string screen, string itemId)
    {
        var slot = UnityEngine.Object.FindObjectsOfType<UISlotItem>().First(s => s.slot.Item?.data.Id == itemId && s.GetComponentsInParent<Transform>().Contains(GameObject.Find(screen).transform));
        ExecuteEvents.Execute(slot.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }

    // I2: the home storage takes two items from the bag (Return) and gives one back; closing saves; the storage opens
    // again and again, and after a trip to the test zone and back the items are still there.
    [Fact]
    public void HomeStorageKeepsItems()
    {
        var p = PlayInSaveRoom(profile => Give(profile, "Gold Ring", "Leather Hat"));
        Use("HomeStorage(Clone)");
        Assert.Equal(UIScreenName.Storage, GameplayUIManager.Inst.currentScreenName);
        ClickSlot("Storage/Content/Inventory", "Gold Ring");
        Press("Return");
        ClickSlot("Storage/Content/Inventory", "Leather Hat");
        Press("Return");
        ClickSlot("Storage/Content/Storage", "Gold Ring");
        Press("Return");
        Run("key Escape");
        Assert.Equal(new[] { "AidKit_Big", "AidKit_Small", "Leather Hat" }, Stored());
        Assert.Equal(new[] { "Gold Ring x1" }, Bag(p));

        Use("MapTable(Clone)");
        Press("Return");
        Assert.Null(Run("click Go"));
        CloseLoadingScreen();
        Assert.Equal("TestZone", MissionController.currentMission.zoneList.CurrentZone.name);
        Press("Escape");
        Assert.Null(Run("click SaveRoom"));
        Assert.Null(Run("click Yes"));
        Seconds(1);
        CloseLoadingScreen();
        Use("HomeStorage(Clone)");
        Assert.Equal(new[] { "AidKit_Big", "AidKit_Small", "Leather Hat" }, Stored());
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<UISlotItem>().Count(s => s.slot.IsBusy && s.GetComponentsInParent<Transform>().Any(t => t.name == "Items")));
    }
}
