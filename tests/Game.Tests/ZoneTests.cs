using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using ZoneGeneration;
using Xunit;

// The zone, played from the start: new story -> the test zone (Entrance, the Hall with a Ghoul, the Study, Exit).
public class ZoneTests : GameTest
{
    static ZoneManager Zm => ZoneManager.Instance;

    /// <summary>
    /// Room names with their positions, then corridor rects: two plans match only if every room and
    /// corridor lies in the same place.
    /// </summary>
    static string Layout(ZoneGenerationState s) =>
        string.Join(";", s.rooms.Select(r => r.config.roomName + r.pos)) + "|" + string.Join(";", s.corridors.Select(c => c.rect));

    static string Plan(int seed)
    {
        string layout = null;
        var zgm = ZoneGenerationManager.Instance;
        // The callback fills layout when the plan finishes; until then it stays null.
        zgm.PlanZoneForPreview(Zm.ZoneConfig, true, seed, () => layout = Layout(zgm.curZoneState));
        // Waits up to 300 frames. A plan not finished by then returns null and fails the
        // comparison.
        for (int i = 0; i < 300 && layout == null; i++) Frames(1);
        return layout;
    }

    // records the thread of each line written to the console
    class ThreadsOfLines : TextWriter
    {
        public readonly System.Collections.Concurrent.ConcurrentQueue<(string thread, string line)> lines = new();
        public override Encoding Encoding => Encoding.UTF8;
        /// <summary>
        /// Only WriteLine with a string is recorded. An unnamed thread is recorded with a null
        /// name.
        /// </summary>
        public override void WriteLine(string value) => lines.Enqueue((Thread.CurrentThread.Name, value));
    }

    // a new story's zone is planned in a planning thread of its own (Config.maxThreads), not on the main thread,
    // and has the layout its seed gives on the main thread; another seed plans another layout
    [Fact]
    public void ZoneLayoutFollowsItsSeedInAThreadAsOnTheMainThread()
    {
        var console = System.Console.Out;
        var log = new ThreadsOfLines();
        System.Console.SetOut(log);
        // The console is restored even when the mission fails to start, so later tests write to
        // the real one.
        try { PlayNewMission(); } finally { System.Console.SetOut(console); }
        // The "Planned room count" line must come from the planner thread, named by its index and
        // zone.
        Assert.Equal("Zone planner 0 (TestZone)", log.lines.First(l => l.line.StartsWith("Planned room count")).thread);
        var zgm = ZoneGenerationManager.Instance;
        string played = Layout(zgm.curZoneState);
        // Replanning the played seed on the main thread must give the same layout.
        Assert.Equal(played, Plan(zgm.CurrentSeed));
        // Seeds 1 and 7 must give different layouts; equal ones would mean the seed has no effect.
        Assert.NotEqual(Plan(1), Plan(7));
    }

    // every planned room is in the scene with its floor and walls; its doors are joined in pairs to the next
    // rooms by corridors that hold their bridge sections between the two doors (the Entrance's corridor shown);
    // the Exit holds the lift
    [Fact]
    public void ZoneIsBuiltWithRoomsDoorsAndCorridors()
    {
        PlayNewMission();
        var state = ZoneGenerationManager.Instance.curZoneState;
        Assert.All(state.rooms, r =>
        {
            // One floor tile per cell, so a 4x3 room holds 12 floor children.
            Assert.Equal(r.config.rect.width * r.config.rect.height, r.room.FloorContainer.childCount);
            Assert.NotEqual(0, r.room.WallsContainer.childCount);
            Assert.NotEmpty(r.room.Doors);
            // Doors pair both ways: each door's partner points back to it.
            Assert.All(r.room.Doors, d => Assert.Same(d, d.ConnectedDoor.ConnectedDoor));
        });
        // n rooms are joined by n-1 built corridors; 4 rooms have 3.
        Assert.Equal(state.rooms.Count - 1, state.corridors.Count(c => c.corridor != null));
        Assert.All(state.corridors, c =>
        {
            var section = c.corridor.transform.Find("Floor").GetChild(0);
            Assert.StartsWith("BridgeSection", section.name);
            Vector2 a = c.doors[0].door.transform.position, b = c.doors[1].door.transform.position, p = section.position;
            // This is the detour through the section: zero when it lies on the line between the
            // doors. With doors 10 apart and the section 1 off the middle, 2·√26 − 10 ≈ 0.2,
            // within the 0.5 allowed.
            Assert.InRange(Vector2.Distance(a, p) + Vector2.Distance(p, b) - Vector2.Distance(a, b), 0, 0.5f); // between its doors
        });
        Assert.True(state.rooms[0].room.GetCorridors()[0].gameObject.activeSelf);
        // Passing true finds the lift even on an inactive object.
        Assert.NotNull(state.rooms.Last().room.GetComponentInChildren<TestLift>(true));
    }

    // a room with a live monster locks its doors by a spell (tentacles fade in, a mouth or eyes) that keeps the
    // player in when he walks into a door; when the monster dies the spell fades, a door with no room behind it still
    // holds him, as a wall does, and he walks out through the door
    [Fact]
    public void SpellLockedDoorOpensWhenTheMonsterDies()
    {
        PlayNewMission();
        var hall = ToHall();
        // A second lets the spell fade in to its full alpha.
        Seconds(1);
        var door = hall.Doors[0];
        Assert.All(hall.Doors, d => Assert.Equal(DoorState.MagicallyClosed, d.state));
        Assert.Equal(DoorSpell.alpha, door.spell.GetComponentInChildren<DoorTentacle>().GetComponent<SpriteRenderer>().color.a);
        Assert.NotNull(door.spell.GetComponentInChildren<DoorSpellElement>());
        WalkInto(door, hall);
        Assert.Same(hall, Player.currentRoom);
        // Still in the hall and over half a unit from the door's trigger: the spell stopped him
        // short.
        Assert.True(Vector3.Distance(Player.transform.position, door.exitTrigger.bounds.center) > 0.5f, "at " + Player.transform.position);

        // The loop walks a copy, so it does not break if a death changes the list.
        foreach (var monster in hall.enemyList.ToArray()) Hit(monster, 1000, DamageMethod.Ranged);
        Seconds(1.5f);
        Assert.False(door.spell.gameObject.activeSelf);
        var wall = hall.Doors[1];
        // Connected to null, the door leads nowhere; it must still block him like a wall.
        Door.ConnectDoors(wall, null);
        var front = wall.GetPlayerIsoPosition().OnFloor();
        WalkTo(front, () => Vector2.Distance(Player.transform.position, front) < 0.2f, 400);
        // He walks for 120 frames toward a point three times as far as the trigger, with no early
        // stop, pushing into the door.
        WalkTo(front + (wall.exitTrigger.bounds.center - front) * 3, () => false, 120);
        // He ends within 0.75 units of the trigger: he reached the door but did not pass it.
        Assert.True(Vector2.Distance(Player.transform.position, wall.exitTrigger.bounds.center) < 0.75f, "at " + Player.transform.position);
        WalkInto(door, hall);
        Assert.Equal(DoorState.Open, door.state);
        Assert.Same(door.ConnectedRoom, Player.currentRoom);
    }

    // from the room's middle the player walks (WASD) into the door
    static void WalkInto(Door door, Room room)
    {
        // He is placed in the middle, so every walk into the door starts from the same spot.
        Player.transform.position = room.Center.OnFloor();
        Frames(2);
        WalkTo(door.exitTrigger.bounds.center, () => Player.currentRoom != room, 240);
        Seconds(1);
    }

    // the battle screen's map shows the room the player is in, not the unvisited ones; a visited room shows up,
    // and the "open map" effect shows the unvisited ones in its view with their corridors
    [Fact]
    public void MapShowsVisitedRoomsThenAllRooms()
    {
        PlayNewMission();
        var contents = GameObject.Find("GameplayUI/Canvas/Battle/MicroMap/Viewport/Contents").transform;
        bool[] Shown(string part) => contents.Find(part).Cast<Transform>().Select(t => t.gameObject.activeSelf).ToArray();
        int n = Zm.roomCatalog.Length;
        // At the start only the first room shows: true, then false for each of the other n-1
        // rooms.
        Assert.Equal(new[] { true }.Concat(Enumerable.Repeat(false, n - 1)), Shown("Rooms"));

        Zm.JumpToRoom(Zm.roomCatalog[1]);
        Seconds(1);
        Assert.Equal(new[] { true, true }, Shown("Rooms").Take(2));
        Assert.False(Shown("Rooms")[2]);

        Player.SetEffect(new EffectFactory { effectType = SpecialEffectType.OpenMap }.GetEffect(), Player.transform.position);
        Seconds(1);
        Assert.True(Shown("Rooms")[2]); // the unvisited room beside (rooms out of the map's view stay hidden)
        // After the effect the first two corridors show as well.
        Assert.All(Shown("Corridors").Take(2), Assert.True);
    }

    // the gameplay scene played directly (not from the menu) plays the test zone ("Test" mode); with a
    // RoomTestSceneIndicator in the scene it builds only the room under test, with all its doors ("TestRoom" mode)
    [Fact]
    public void GameplaySceneAloneBuildsTheTestZoneOrTheTestRoom()
    {
        SceneLoader.isGamePlaySceneLoaded = false; // as at the start
        SceneManager.LoadScene("Gameplay");
        Seconds(3);
        Assert.Equal(GameplaySceneLoadMode.Test, ZoneManager.sceneLoadMode);
        Assert.Equal(RoomType.First, ((Room)Zm.actualLocation).config.type);
        Assert.Same(Zm.actualLocation, Player.currentRoom);

        // The handler adds the indicator each time a scene loads; removing it in finally keeps
        // later loads plain.
        void addIndicator(Scene s, LoadSceneMode m) => new GameObject("RoomTest").AddComponent<RoomTestSceneIndicator>();
        SceneManager.sceneLoaded += addIndicator;
        try
        {
            SceneManager.LoadScene("Gameplay");
            Seconds(3);
        }
        finally { SceneManager.sceneLoaded -= addIndicator; }
        Assert.Equal(GameplaySceneLoadMode.TestRoom, ZoneManager.sceneLoadMode);
        var room = Assert.Single(ZoneGenerationManager.Instance.curZoneRooms);
        Assert.Equal("Hall", room.config.roomName);
        // The Hall built alone keeps all four of its doors.
        Assert.Equal(4, room.Doors.Length);
        Assert.Same(room, Player.currentRoom);
    }
}
