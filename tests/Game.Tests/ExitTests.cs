using System.Linq;
using Xunit;

// the test zone's Exit room holds the exit portal (PortalExit). It opens when its opening animation's event
// comes; the player who walks into it then vanishes in the teleport animation (its events) and the mission goes on to
// the save room.
public class ExitTests : GameTest
{
    [Fact]
    public void WalkingIntoTheExitPortalLeadsToTheSaveRoom()
    {
        PlayNewMission();
        var exit = ZoneManager.Instance.roomCatalog.First(r => r.RoomName == "Exit");
        ZoneManager.Instance.JumpToRoom(exit);
        Seconds(1.5f); // the portal opens
        var portal = exit.GetComponentInChildren<PortalExit>().GetComponent<UnityEngine.BoxCollider>().bounds.center;
        var lift = exit.GetComponentInChildren<TestLift>().transform.position;
        // The offset is a unit vector, so the walk starts 1 unit from the portal's centre.
        Player.transform.position = portal + (portal - lift).normalized; // beside the portal, away from the room's lift
        Frames(1);
        // Walking stops once the teleport hides the player's renderer.
        WalkTo(portal, () => !Player.Renderer.enabled, 300);
        Assert.False(Player.Renderer.enabled);
        Seconds(1.5f);
        CloseLoadingScreen();
        Assert.Equal("Zones/SaveRoom/SaveRoom", ZoneManager.Instance.ZoneConfig.path);
        Assert.Equal("Ship", Player.currentRoom.RoomName);
        // The saved profile already has the safe zone as its current zone.
        Assert.Equal(ZonesManager.SafeZone.path, SaveSystem.LoadUserCurrentProfile().mission.zoneList.CurrentZone.path);
    }
}
