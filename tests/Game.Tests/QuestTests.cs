using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using GamePlayEvents;
using Xunit;
using PPC = PlayerProfileController;

public class QuestTests : GameTest
{
    /// <summary>
    /// Lists the quest names in the order the entries appear under that list.
    /// </summary>
    static string[] Listed(string list) => GameObject.Find("GameplayUI/Canvas/Quests/Content/" + list + "/List")
        .GetComponentsInChildren<UIQuestEntry>().Select(e => e.questName.text).ToArray();

    // entering the first room starts and tracks the main quest and marks the lever; using the lever completes it
    // and starts the next one; the quest log (J) lists both; the saved profile keeps them.
    [Fact]
    public void TheTestZoneLeadsThroughTheMainStory()
    {
        PlayNewMission();
        Assert.Equal("Battle", GameplayUIManager.Inst.currentActiveelement);
        Assert.True(PPC.IsEventActive("MainStory", "FindTheArchive"));
        Assert.Equal("FindTheArchive", PPC.Profile.trackedQuest.name);
        var lever = Object.FindObjectOfType<UseRoomObjectEventTrigger>();
        Assert.True(lever.GetComponent<RoomItem>().isQuestObject);

        // The player is placed on the lever instead of walking there. The two frames give the move
        // time to register before the use key.
        Player.transform.position = lever.transform.position;
        Frames(2);
        Run("key E");
        Assert.True(PPC.IsEventCompleted("MainStory", "FindTheArchive"));
        Assert.True(PPC.IsEventActive("MainStory", "ReadTheDiary"));
        Assert.Equal("ReadTheDiary", PPC.Profile.trackedQuest.name);
        // The lever stops being marked once its quest is done.
        Assert.False(lever.GetComponent<RoomItem>().isQuestObject);

        Run("key J");
        Assert.Equal("Quests", GameplayUIManager.Inst.currentActiveelement);
        Assert.Equal(new[] { "Read the diary" }, Listed("ActiveQuests"));
        Assert.Contains("The archive holds a diary", GameObject.Find("QuestDescription(Clone)/Text").GetComponent<UIText>().text);
        // The quest log shows the active list first, and this switches it to the completed one.
        Assert.Null(Run("click CompleteButton"));
        Assert.Equal(new[] { "Find the archive" }, Listed("CompleteQuests"));

        Game.SaveGame();
        // Reinitialising reloads the profile, so the checks below read what was saved.
        PPC.Initialize();
        Assert.True(PPC.IsEventCompleted("MainStory", "FindTheArchive"));
        Assert.True(PPC.IsEventActive("MainStory", "ReadTheDiary"));
    }

    // an event runs only in the quest state it asks for: a quest is completed only while active, the story
    // starts only once.
    [Fact]
    public void QuestEventsHoldToTheirConditions()
    {
        GameInitializer.InitGame();
        PPC.SetUserProfile(PlayerProfileData.GetDefault());
        void RunEvent(string name) => Resources.Load<GamePlayEvent>("Quests/Events/" + name).Run();

        // Before the story starts, the completing event must do nothing.
        RunEvent("CompleteFindTheArchive");
        Assert.False(PPC.IsEventCompleted("MainStory", "FindTheArchive"));
        RunEvent("StartMainStory");
        RunEvent("CompleteFindTheArchive");
        // The second start must not make FindTheArchive active again once it is completed.
        RunEvent("StartMainStory");
        Assert.False(PPC.IsEventActive("MainStory", "FindTheArchive"));
        Assert.True(PPC.IsEventCompleted("MainStory", "FindTheArchive"));
    }

    // the intro comics after the logos: paged on (E), answer 1 clicked; its callback runs after the subscriber's
    // delay and the answer's page follows; the last page closes the comics and the main menu shows.
    [Fact]
    public void IntroComicsAnswerRunsItsCallback()
    {
        SceneManager.LoadScene("MainMenu");
        // Waits out the logos, so the comics are open at page "0".
        Seconds(4.5f);
        var comics = ComicsController.Instance;
        string called = null;
        // The callback is delayed by 0.5 s after the answer is picked.
        comics.AddSubscriber("IntroComics", "intro_accepted", s => called = s, 0.5f);
        Assert.Equal("0", comics.CurrentComics.Cursor);

        Run("key E");
        Assert.Equal(2, UIComicsWindow.inst.ContentObject.NumAnswers);
        Assert.Equal("1) Go in", GameObject.Find("Answer #1/Text").GetComponent<UIText>().text);
        Assert.Null(Run("click Answer #1"));
        Assert.Equal("Accepted", comics.CurrentComics.Cursor);
        // Right after the click the delay has not yet passed.
        Assert.Null(called);
        // 0.6 s is past the 0.5 s delay.
        Seconds(0.6f);
        Assert.Equal("intro_accepted", called);

        Run("key E");
        // The comics close on the frame after the key.
        Frames(1);
        Assert.Null(comics.CurrentComics);
        Assert.True(PPC.IsComicsViewed("IntroComics"));
        Assert.True(Shown("MainMenuScene/Canvas/MainMenu/Content/NewStory"));
    }
}
