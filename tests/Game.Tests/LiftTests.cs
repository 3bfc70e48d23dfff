using System.Linq;
using UnityEngine;
using Xunit;

// lifts between the test zone's levels (the Exit's lift and the upper level's Landing)
public class LiftTests : GameTest
{
    /// <summary>
    /// ZoneManager.Instance is read on every use, so it follows the manager after Continue rebuilds
    /// the zones.
    /// </summary>
    static ZoneManager Zm => ZoneManager.Instance;

    /// <summary>
    /// Inactive children are searched too. This is always the lift of the room the player is in at
    /// the moment of the call, so it changes once he has ridden.
    /// </summary>
    static TestLift RoomLift => Player.currentRoom.GetComponentInChildren<TestLift>(true);

    // walks onto the lift of the player's room until it takes him, and waits out the ride (it lets him off)
    static void RideLift()
    {
        var lift = RoomLift;
        // WalkTo stops as soon as the lift has parented the player, which marks that it took him,
        // and gives up after 600 frames.
        WalkTo(lift.position, () => Player.transform.parent == lift.transform, 600);
        // The ride lasts while the player stays a child of the lift. The 600-frame cap keeps a
        // lift that never lets him off from hanging the test.
        for (int i = 0; i < 600 && Player.transform.parent == lift.transform; i++) Frames(1);
    }

    // both levels are planned and built with the zone; the player walks onto the Exit's lift and arrives at the upper
    // level's lift (and stays there), though the ride crosses the Exit's door (seed 8); he saves, steps off, walks back
    // on and rides down to the Exit's lift; the save kept the upper level: Continue plays it, with the test zone built
    // below, and leaves him standing on the lift where he saved
    [Fact]
    public void PlayerRidesTheLiftUpAndBack()
    {
        var zgm = Resources.Load<GameObject>("Zones/ZoneGeneration").GetComponentInChildren<ZoneGeneration.ZoneGenerationManager>();
        (zgm.useSeed, zgm.seed) = (true, 8);
        PlayNewMission();
        Assert.NotNull(GameObject.Find("TestZoneUpper").GetComponentInChildren<TestLift>(true));
        Zm.JumpToRoom(Zm.roomCatalog.Single(r => r.RoomName == "Exit"));
        Seconds(1);
        // Kept to check the way back ends on this same lift.
        var exitLift = RoomLift.position;
        RideLift();
        Assert.Equal(("TestZoneUpper", "Landing"), (Zm.ZoneConfig.name, Player.currentRoom.RoomName));
        // He must still stand on the upper lift, within 0.1 of it, rather than having been moved
        // off it.
        Assert.InRange(Vector2.Distance(Player.transform.position, RoomLift.position), 0, 0.1f);
        // the map is redrawn for the upper level (one room): the lower level's corridors are gone from it
        Assert.Equal(0, GameObject.Find("GameplayUI/Canvas/Battle/MicroMap/Viewport/Contents/Corridors").transform.childCount);
        Assert.Equal("", Run("save_zone_progress"));
        Seconds(3);     // a lift that received a rider takes one again after 3 s

        // The condition is never true, so he walks the full 60 frames toward a point 2 below the
        // lift and ends up off it. Without this the next RideLift would not see him step back on.
        WalkTo(RoomLift.position + Vector3.down * 2, () => false, 60);
        RideLift();
        Assert.Equal(("TestZone", "Exit"), (Zm.ZoneConfig.name, Player.currentRoom.RoomName));
        // The ride down ends on the same lift he first rode up from.
        Assert.InRange(Vector2.Distance(Player.transform.position, exitLift), 0, 0.1f);

        MissionController.ContinueMission();
        CloseLoadingScreen();
        Assert.Equal(("TestZoneUpper", "Landing"), (Zm.ZoneConfig.name, Player.currentRoom.RoomName));
        Assert.InRange(Vector2.Distance(Player.transform.position, RoomLift.position), 0, 0.1f);
        // After Continue, the lower level is built too, not only the saved upper one.
        Assert.NotNull(GameObject.Find("TestZone").GetComponentInChildren<TestLift>(true));
    }
}
