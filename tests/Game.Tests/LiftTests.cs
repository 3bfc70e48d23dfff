using System.Linq;
using UnityEngine;
using Xunit;

// Z4: lifts between the test zone's levels (the Exit's lift and the upper level's Landing)
public class LiftTests : GameTest
{
    static ZoneManager Zm => ZoneManager.Instance;

    static TestLift RoomLift => Player.currentRoom.GetComponentInChildren<TestLift>(true);

    // walks onto the lift of the player's room until it takes him, and waits out the ride
    static void RideLift()
    {
        var lift = RoomLift;
        WalkTo(lift.position, () => Player.transform.parent == lift.transform, 600);
        Seconds(4);
    }

    // both levels are planned and built with the zone; the player walks onto the Exit's lift and arrives at the upper
    // level's lift (and stays there); he saves, steps off, walks back on and rides down to the Exit's lift; the save
    // kept the upper level: Continue plays it, with the test zone built below
    [Fact]
    public void PlayerRidesTheLiftUpAndBack()
    {
        PlayNewMission();
        Assert.NotNull(GameObject.Find("TestZoneUpper").GetComponentInChildren<TestLift>(true));
        Zm.JumpToRoom(Zm.roomCatalog.Single(r => r.RoomName == "Exit"));
        Seconds(1);
        var exitLift = RoomLift.position;
        RideLift();
        Seconds(4);
        Assert.Equal(("TestZoneUpper", "Landing"), (Zm.ZoneConfig.name, Player.currentRoom.RoomName));
        Assert.InRange(Vector2.Distance(Player.transform.position, RoomLift.position), 0, 0.1f);
        Assert.Equal("", Run("save_zone_progress"));

        WalkTo(RoomLift.position + Vector3.down * 2, () => false, 60);
        RideLift();
        Assert.Equal(("TestZone", "Exit"), (Zm.ZoneConfig.name, Player.currentRoom.RoomName));
        Assert.InRange(Vector2.Distance(Player.transform.position, exitLift), 0, 0.1f);

        MissionController.ContinueMission();
        CloseLoadingScreen();
        Assert.Equal(("TestZoneUpper", "Landing"), (Zm.ZoneConfig.name, Player.currentRoom.RoomName));
        Assert.NotNull(GameObject.Find("TestZone").GetComponentInChildren<TestLift>(true));
    }
}
