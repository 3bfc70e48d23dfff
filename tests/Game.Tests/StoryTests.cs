using System.Linq;
using UnityEngine;
using Xunit;

// The story as a player plays it: the prologue Mummy walks the first zone out to the save room.
public class StoryTests : GameTest
{
    // a new story from the menu: the Mummy stands up in the prologue's first room, walks (WASD) through the doors
    // to the room with the exit portal and into it, and the mission goes on to the save room
    [Fact]
    public void MummyWalksThePrologueToTheSaveRoom()
    {
        PlayNewStoryFromMenu();
        Assert.Equal("Zones/Prologue/Prologue", ZoneManager.Instance.ZoneConfig.path);
        Assert.IsType<MummyPC>(Player);
        Assert.All(ZoneManager.Instance.roomCatalog, r => Assert.Empty(r.enemyList));
        for (int i = 0; i < 5 && Player.currentRoom.GetComponentInChildren<PortalExit>() == null; i++)
        {
            var from = Player.currentRoom;
            var door = from.GetComponentsInChildren<Door>().First(d => d.ConnectedRoom != null && d.ConnectedRoom.RoomType != RoomType.First && d.ConnectedRoom != from);
            WalkTo(door.exitTrigger.bounds.center, () => Player.currentRoom != from, 600);
            Seconds(1);
        }
        Assert.Equal("Exit", Player.currentRoom.RoomName);
        var portal = Player.currentRoom.GetComponentInChildren<PortalExit>().GetComponent<BoxCollider>().bounds.center;
        WalkTo(portal, () => !Player.Renderer.enabled, 600);
        Seconds(1.5f);
        CloseLoadingScreen();
        Assert.Equal("Zones/SaveRoom/SaveRoom", ZoneManager.Instance.ZoneConfig.path);
        Assert.Equal("Ship", Player.currentRoom.RoomName);
    }
}
