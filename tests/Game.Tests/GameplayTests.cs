using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The gameplay scene and the run of a zone: a new story started from the menu builds the test
// zone (Entrance -> Hall with a Ghoul -> Exit) and places the player; the loading screen closes on a key press.
public class GameplayTests : GameTest
{
    // walks (WASD) into the exit trigger of the first door of the player's room, until another room is entered
    static void WalkThroughDoor()
    {
        var from = Player.currentRoom;
        // true includes inactive doors; the target is the centre of the door's exit trigger.
        var target = from.GetComponentsInChildren<Door>(true)[0].exitTrigger.bounds.center;
        // At most 600 frames, ten seconds of walking.
        WalkTo(target, () => Player.currentRoom != from, 600);
        Seconds(1);
    }

    // the zone is built, the player placed in its first room with the HUD and the zone music; walking through the
    // door enters the Hall
    [Fact]
    public void NewStoryRunsTheZone()
    {
        PlayNewMission();
        Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
        Assert.Equal(RoomType.First, Player.currentRoom.RoomType);
        Assert.Same(Player.currentRoom, ZoneManager.Instance.actualLocation);
        Assert.Equal("Battle", GameplayUIManager.Inst.currentActiveelement);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == "Theme");

        WalkThroughDoor();
        Assert.Equal("Hall", Player.currentRoom.RoomName);
    }

    // save_zone_progress keeps the seed, the player's room and place and the cleared rooms; continuing the story
    // rebuilds the same zone with the player there and the dead Ghoul gone (the unused storage of the first room kept)
    [Fact]
    public void SavedZoneProgressIsRestored()
    {
        PlayNewMission();
        WalkThroughDoor();
        // Loops over a copy of the list taken before any enemy dies.
        foreach (var enemy in Player.currentRoom.enemyList.ToArray()) Hit(enemy, 1000, DamageMethod.Ranged);
        Seconds(1);
        int seed = ZoneGeneration.ZoneGenerationManager.Instance.CurrentSeed;
        var place = Player.transform.position;
        // An empty answer means the save went through.
        Assert.Equal("", Run("save_zone_progress"));

        MissionController.ContinueMission();
        CloseLoadingScreen();
        Assert.Equal(seed, ZoneGeneration.ZoneGenerationManager.Instance.CurrentSeed);
        Assert.Equal("Hall", Player.currentRoom.RoomName);
        // The exact position is restored, not just the room.
        Assert.Equal(place, Player.transform.position);
        Assert.True(Player.currentRoom.IsComplete);
        // true finds the Ghoul although it is inactive; without it no enemy would be found.
        Assert.False(Player.currentRoom.GetComponentInChildren<UnitEnemy>(true).gameObject.activeSelf);
        Assert.True(ZoneManager.Instance.roomCatalog.First(r => r.RoomType == RoomType.First).GetComponentInChildren<DisposableStorage>(true).gameObject.activeSelf);
    }

    // death shows the Die screen, whose Restart reloads the zone with a living player; Escape pauses the game
    // until Continue; the win screen opens
    [Fact]
    public void DeathPauseAndWinScreens()
    {
        PlayNewMission();
        Run("key Escape");
        Assert.Equal(UIScreenName.Pause, GameplayUIManager.Inst.currentScreenName);
        // The pause stops game time; after Continue and one frame the time scale is 1 again.
        Assert.Equal(0, Time.timeScale);
        Run("click Continue");
        Frames(1);
        Assert.Equal(UIScreenName.Battle, GameplayUIManager.Inst.currentScreenName);
        Assert.Equal(1, Time.timeScale);

        Player.DebugDie(DamageType.Physical);
        // Three seconds for the death to play out and the Die screen to show.
        Seconds(3);
        Assert.True(Player.isDead);
        Assert.Equal(UIScreenName.Die, GameplayUIManager.Inst.currentScreenName);
        Run("click Restart");
        CloseLoadingScreen();
        Assert.False(Player.isDead);
        Assert.Equal(RoomType.First, Player.currentRoom.RoomType);

        Assert.Equal("success", Run("open_winscreen"));
        Assert.True(GameObject.Find("Win").activeInHierarchy);
    }

    // the console commands of the gameplay scene answer as their code says, wrong arguments included
    [Fact]
    public void ConsoleCommandsAnswer()
    {
        PlayNewMission();
        int money = Player.resources.Money;
        Assert.Equal("successful", Run("add_money 50"));
        Assert.Equal(money + 50, Player.resources.Money);
        Assert.Equal("Press number in command.", Run("add_money lots"));
        Assert.Equal("successful", Run("add_item AidKit_Small"));
        Assert.Equal("This item not find in data base.", Run("add_item Nothing"));
        Assert.Equal("Not enough indecies", Run("quest_add 1"));
        Assert.Equal("Wrong indecies", Run("quest_complete a b"));
        // The command answers with nothing but still sets the frame rate.
        Assert.Equal("", Run("set_frame_rate 30"));
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal("failed", Run("gachivement_set key"));
        Assert.Equal("successful", Run("gachivement_set key,value"));
        Assert.Equal("result :value", Run("gachivement_get key"));
        Assert.Equal("enemies: \nGhoul \nCultist \n", Run("show_enemies_list"));
        // A reroll answers with the same list as show_enemies_list.
        Assert.Equal("enemies: \nGhoul \nCultist \n", Run("reroll_enemies_list"));
        Assert.Equal("exit successful", Run("exit_game"));
        // exit_game only asks to quit; the engine loop records the request.
        Assert.True(EngineLoop.QuitRequested);
    }
}
