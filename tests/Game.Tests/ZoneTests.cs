using System.Linq;
using UnityEngine;
using ZoneGeneration;
using Xunit;
using Xunit.Abstractions;

public class ZoneTests : GameTest
{
    readonly ITestOutputHelper o;
    public ZoneTests(ITestOutputHelper o) { this.o = o; }

    static ZoneGenerationManager Zgm()
    {
        Object.Instantiate(Resources.Load<GameObject>("Zones/ZoneGeneration"));
        return ZoneGenerationManager.Instance;
    }

    static string Plan(ZoneGenerationManager zgm, int seed)
    {
        bool done = false;
        var zcr = new ZoneConfigResource { name = "TestZone", path = "Zones/TestZone/TestZone" }; zcr.LoadConfig();
        zgm.PlanZoneForPreview(zcr, true, seed, () => done = true);
        for (int i = 0; i < 600 && !done; i++) Frames(1);
        Assert.True(done);
        var s = zgm.curZoneState;
        return string.Join(";", s.rooms.Select(r => r.config.roomName + "@" + r.pos)) + "|" + string.Join(";", s.corridors.Select(c => c.rect.ToString()));
    }

    static string Tree(Transform t, int depth, int max)
    {
        var s = new string(' ', depth * 2) + t.name + (t.gameObject.activeSelf ? "" : " (off)") + " [" + string.Join(",", t.GetComponents<Component>().Select(c => c.GetType().Name)) + "] x" + t.childCount + "\n";
        if (depth < max) foreach (Transform c in t) s += Tree(c, depth + 1, max);
        return s;
    }

    [Fact]
    public void Explore()
    {
        var zgm = Zgm();
        o.WriteLine("7: " + Plan(zgm, 7));
        bool built = false; int f = 0;
        zgm.BuildCurrentZone(() => built = true);
        for (; f < 600 && !built; f++) Frames(1);
        o.WriteLine("built " + built + " in " + f);
        var rooms = zgm.curZoneRooms;
        var room = rooms[1];
        room.gameObject.SetActive(true); room.HasPlayer = true;
        var door = room.Doors[0];
        o.WriteLine("door " + door.name + " " + door.state + " spell=" + door.spell?.gameObject.activeSelf);
        door.SpellLock();
        Frames(2);
        o.WriteLine("locked " + door.state + " spell=" + door.spell.gameObject.activeSelf + " closed=" + door.closed.activeSelf + "\n" + Tree(door.transform, 0, 3));
        Frames(30);
        o.WriteLine("tentacle " + door.spell.GetComponentInChildren<DoorTentacle>().GetComponent<SpriteRenderer>().color);
        door.RemoveLockingSpell();
        for (int k = 0; k < 5; k++) { Frames(15); o.WriteLine(k + " " + door.state + " spell=" + door.spell.gameObject.activeSelf + " " + door.spell.GetComponentInChildren<DoorTentacle>(true).GetComponent<SpriteRenderer>().color); }
        door.Open();
        o.WriteLine("open " + door.state + " opened=" + door.opened.activeSelf + " closed=" + door.closed.activeSelf);
        var lever = rooms[0].GetComponentInChildren<GamePlayEvents.UseRoomObjectEventTrigger>(true);
        o.WriteLine("lever " + lever + " used=" + lever?.isUsed);
        rooms[0].gameObject.SetActive(true);
        try { lever.Use(null); } catch (System.Exception e) { o.WriteLine("use: " + e); }
        o.WriteLine("lever used=" + lever.isUsed);
    }
}
