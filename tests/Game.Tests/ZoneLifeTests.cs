using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Life in the test zone, played from the start: the quest arrow, the study's comics, dialogue and stranger, its
// props and lights, the zone's sound.
public class ZoneLifeTests : GameTest
{
    // the tracked quest's arrow shows toward the lever, nearer as the player walks to it; when the lever completes the
    // quest the arrow leads on to the next quest's diary in the study, and goes when the diary is read
    [Fact]
    public void QuestArrowLeadsToEachQuestObjectUntilItsQuestIsDone()
    {
        PlayNewMission();
        var arrow = GameObject.Find("GameplayUI/Canvas/Battle/QuestMarkers/CurrentActiveMarker");
        var distance = arrow.transform.Find("Distance").GetComponent<UIText>();
        Assert.True(arrow.activeInHierarchy);
        // The label holds a number, and it must shrink after walking left toward the lever.
        float far = float.Parse(distance.text);
        Hold(KeyCode.A, 0.3f);
        Frames(1);
        Assert.True(float.Parse(distance.text) < far);

        var lever = ZoneManager.Instance.roomCatalog[0].GetComponentInChildren<GamePlayEvents.UseRoomObjectEventTrigger>();
        // Within 120 frames the lever must become the nearest usable object, or E would use
        // another.
        WalkToUse(lever, 120);
        Run("key E");
        Frames(1);
        Assert.True(PlayerProfileController.IsEventCompleted("MainStory", "FindTheArchive"));
        Assert.True(arrow.activeInHierarchy);
        // The label keeps a distance, so the arrow points at the next quest instead of showing
        // nothing.
        Assert.NotEqual("", distance.text);

        var diary = ToStudy().GetComponentInChildren<QuestMarker>();
        Assert.Equal("ReadTheDiary", diary.QuestName);
        WalkToUse(diary.GetComponent<GamePlayEvents.UseRoomObjectEventTrigger>(), 300);
        Run("key E");
        Frames(1);
        Assert.True(PlayerProfileController.IsEventCompleted("MainStory", "ReadTheDiary"));
        Assert.False(arrow.activeInHierarchy);
    }

    // walks up to the object until it is the one the use key uses (the nearest usable one)
    static void WalkToUse(Component item, int maxFrames) =>
        WalkTo(item.transform.position, () => Player.triggerIteractiveObjects.Current == (object)item, maxFrames);

    // the player enters the study; its comics plays, and is skipped (Escape) unless asked
    static Room ToStudy(bool skipComics = true)
    {
        // First throws if the zone has no Study.
        var study = ZoneManager.Instance.roomCatalog.First(r => r.RoomName == "Study");
        ZoneManager.Instance.JumpToRoom(study);
        // A second after the jump the comics has started, so Escape reaches it.
        Seconds(1);
        if (skipComics) { Run("key Escape"); Seconds(1); }
        return study;
    }

    /// <summary>
    /// This is a snapshot of the sources playing now, rebuilt on each read.
    /// </summary>
    static System.Collections.Generic.List<AudioSource> Playing => new System.Collections.Generic.List<AudioSource>(UnityEngine.Object.FindObjectsOfType<AudioSource>()).FindAll(s => s.isPlaying);

    // entering the study plays its comics: paged on, "Read" chosen, its page follows, the last page closes it
    [Fact]
    public void StudyComicsPlaysOnEntering()
    {
        PlayNewMission();
        ToStudy(false);
        var comics = ComicsController.Instance;
        Assert.Equal("StudyComics", comics.CurrentComics.comicsID);
        Run("key E");
        Assert.Equal("1) Read", GameObject.Find("Answer #1/Text").GetComponent<UIText>().text);
        // Run returns null when the click hit the answer.
        Assert.Null(Run("click Answer #1"));
        Assert.Equal("Read", comics.CurrentComics.Cursor);
        Seconds(1);
        Run("key E");
        Seconds(1);
        Assert.Null(comics.CurrentComics);
        Assert.True(PlayerProfileController.IsComicsViewed("StudyComics"));
    }

    // the stranger in the study talks when used: his dialogue's answers are offered, numbered, but for one the
    // player cannot afford (added here); "Show me what you are" turns him into the monster he is, and the battle
    // screen returns
    [Fact]
    public void StrangerTalksAndShowsWhatHeIs()
    {
        PlayNewMission();
        var dialog = Resources.Load<GamePlayEvents.DialogEvent>("Zones/TestZone/Study/StrangerDialog").dialog;
        // An answer costing 1000 money is put first. The player cannot afford it, so it must not
        // be offered, and the shown answers still number from 1.
        dialog.answers = new[] { new GamePlayEvents.DialogAnswer { answerId = 42610, inventroyCondition = new GamePlayEvents.DialogInventoryData { money = 1000 } } }.Concat(dialog.answers).ToArray();
        ToStudy();
        var stranger = UnityEngine.Object.FindObjectOfType<UnitNPC_Old>();
        Assert.Null(ComicsController.Instance.CurrentComics);
        WalkToUse(stranger, 300);
        Run("key E");
        Seconds(1);
        Assert.Equal("Dialog", GameplayUIManager.Inst.currentActiveelement);
        var look = Run("look"); // the answers are legacy UI texts
        // Both answers must appear with their numbers; the unaffordable one would have taken
        // number 1.
        Assert.All(new[] { "1) Show me what you are", "2) I will leave you be" }, a => Assert.Contains("text GameplayUI/Canvas/Dialog/Window/Answers/AnswerItem(Clone)/Text: " + a, look));

        // The click is expected to reach the first answer, "Show me what you are".
        Assert.Null(Run("click AnswerItem(Clone)"));
        Seconds(1);
        Assert.Equal("Battle", GameplayUIManager.Inst.currentActiveelement);
        Assert.False(stranger.gameObject.activeSelf);
        // The monster is a live Ghoul within half a unit of where the stranger stood, in the flat
        // plane; Single fails on none or on two.
        var monster = UnityEngine.Object.FindObjectsOfType<UnitEnemy>().Single(e => e.name.StartsWith("Ghoul") && !e.isDead && ((Vector2)(e.transform.position - stranger.transform.position)).magnitude < 0.5f);
        Assert.NotNull(monster);
    }

    static System.Collections.Generic.HashSet<string> HeardWalking(KeyCode key)
    {
        var heard = new System.Collections.Generic.HashSet<string>();
        Input.SetKey(key, true);
        // 60 frames of walking; every playing clip's name is collected, so a step heard in a
        // single frame counts.
        for (int i = 0; i < 60; i++) { Frames(1); Playing.ForEach(s => heard.Add(s.clip.name)); }
        Input.SetKey(key, false);
        return heard;
    }

    // the study's clock ticks on; steps sound wood on the Entrance's wooden floor walking backward while shooting (the
    // forward steps: InputSoundTests), carpet on the study's floor
    [Fact]
    public void ClockTicksAndStepsFollowTheFloor()
    {
        PlayNewMission(CharacterType.Professor);
        // Aiming 3 units below while walking up (W) with fire held makes him walk backward, which
        // RunBack confirms.
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(Player.transform.position + Vector3.down * 3));
        Input.SetKey(KeyCode.Mouse0, true);
        Assert.Contains(HeardWalking(KeyCode.W), name => name.StartsWith("Wood"));
        Assert.Equal("RunBack", Player.CurrentAnimation.Animation.Name);
        Input.SetKey(KeyCode.Mouse0, false);
        ToStudy();
        Assert.Contains(Playing, s => s.clip.name == "ClockTicking" && s.loop);
        var heard = HeardWalking(KeyCode.S);
        Assert.Contains(heard, name => name.StartsWith("Carpet"));
        // No wood step is heard in the study, so the Entrance's floor sound must not carry over.
        Assert.DoesNotContain(heard, name => name.StartsWith("Wood"));
    }

    // the study's crate breaks under two shots and a strike: it is gone, its remnants lie in its place and it sounds
    // breaking
    [Fact]
    public void CrateBreaks()
    {
        PlayNewMission(CharacterType.Professor);
        ToStudy();
        var crate = UnityEngine.Object.FindObjectOfType<RoomProperty>();
        var at = crate.transform.position;
        // Within 0.9 units of the crate he is close enough for the melee strike.
        WalkTo(at, () => Vector2.Distance(Player.transform.position, at) < 0.9f, 600);
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(at + Vector3.up * 0.5f));
        for (int i = 0; i < 2; i++) { Hold(KeyCode.Mouse0, 0.1f); Seconds(0.4f); }
        // Two shots leave the crate standing; the strike below finishes it.
        Assert.True(crate.gameObject.activeSelf);
        Hold(KeyCode.Q, 0.2f);
        // The break sound plays at once; the crate itself is gone within a second.
        Assert.Contains(Playing, s => s.clip.name == "CrateBreak");
        Seconds(1);
        Assert.False(crate.gameObject.activeSelf);
        var remnants = GameObject.Find(crate.name + "_remnants");
        Assert.Equal("CrateBroken", remnants.GetComponent<SpriteRenderer>().sprite.name);
    }

    // two builds of the zone: the random decor (the Entrance's stains and paper, the study's rubble and loose pages) and
    // the study's candle light differ
    [Fact]
    public void DecorAndLightsVaryBetweenBuilds()
    {
        (string decor, float light) Study()
        {
            // Each call starts a new mission, so the zone and its decor are built again.
            PlayNewMission();
            var entrance = Player.currentRoom;
            // Each stain is named with its offset from the room, so a stain in a new place differs
            // even when it is the same stain.
            var stains = entrance.StainsContainer.Cast<Transform>().Select(t => t.name + (t.position - entrance.transform.position));
            var study = ToStudy();
            var sprites = new[] { "Rubble", "Papers" }.Select(n => study.GetComponentsInChildren<SpriteRenderer>().First(r => r.name.StartsWith(n)))
                .Select(r => r.sprite.name + r.transform.localScale.x);
            return (string.Join(";", stains.Concat(sprites)), study.GetComponentInChildren<LightFlicker>().GetComponent<UnityEngine.Experimental.Rendering.Universal.Light2D>().intensity);
        }
        var first = Study();
        var second = Study();
        // The decor must not be empty; two empty builds would match.
        Assert.Contains("Stain", first.decor);
        Assert.NotEqual(first.decor, second.decor);
        Assert.NotEqual(first.light, second.light);
    }
}
