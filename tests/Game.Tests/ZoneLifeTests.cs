using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// Life in the test zone, played from the start: the quest arrow, the study's comics, dialogue and stranger, its
// props and lights, the zone's sound, planning in threads.
public class ZoneLifeTests : GameTest
{
    // records the thread of each line written to the console
    class ThreadsOfLines : TextWriter
    {
        public readonly System.Collections.Concurrent.ConcurrentQueue<(string thread, string line)> lines = new();
        public override Encoding Encoding => Encoding.UTF8;
        public override void WriteLine(string value) => lines.Enqueue((Thread.CurrentThread.Name, value));
    }

    // a new story's zone is planned in a planning thread of its own, not on the main thread
    [Fact]
    public void ZoneIsPlannedInAThread()
    {
        var console = System.Console.Out;
        var log = new ThreadsOfLines();
        System.Console.SetOut(log);
        try { PlayNewStoryFromMenu(); } finally { System.Console.SetOut(console); }
        var planned = log.lines.First(l => l.line.StartsWith("Planned room count"));
        Assert.Equal("Zone planner 0 (TestZone)", planned.thread);
    }

    // the tracked quest's arrow shows toward the lever, nearer as the player walks to it; it goes when the lever
    // completes the quest
    [Fact]
    public void QuestArrowLeadsToTheLeverUntilTheQuestIsDone()
    {
        PlayNewStoryFromMenu();
        var arrow = GameObject.Find("GameplayUI/Canvas/Battle/QuestMarkers/CurrentActiveMarker");
        var distance = arrow.transform.Find("Distance").GetComponent<UIText>();
        Assert.True(arrow.activeInHierarchy);
        float far = float.Parse(distance.text);
        Hold(KeyCode.A, 0.3f);
        Frames(1);
        Assert.True(float.Parse(distance.text) < far);

        var lever = UnityEngine.Object.FindObjectOfType<GamePlayEvents.UseRoomObjectEventTrigger>();
        WalkTo(lever.transform.position, () => Player.triggerIteractiveObjects.Current != null, 120);
        Run("key E");
        Frames(1);
        Assert.True(PlayerProfileController.IsEventCompleted("MainStory", "FindTheArchive"));
        Assert.False(arrow.activeInHierarchy);
    }
}
