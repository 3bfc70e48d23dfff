using UnityEngine;
using Xunit;

// Screens and walls met while playing from the start: new story -> the test zone's Entrance.
public class ScreenFlowTests : GameTest
{
    static UIScreenName Screen => GameplayUIManager.Inst.currentScreenName;

    // Tab opens the full map and closes it again; hidden, the map keeps moving the player's mark on the battle
    // screen's micro map
    [Fact]
    public void MapKeyOpensAndClosesTheMapAndTheMicroMapKeepsUpdating()
    {
        PlayNewStoryFromMenu();
        Press(KeyCode.Tab);
        Assert.Equal(UIScreenName.Map, Screen);
        // The full map draws its rooms while open.
        Assert.True(Shown("GameplayUI/Canvas/MiniMap/Paper/Viewport/Contents/Rooms"));
        Press(KeyCode.Tab);
        Assert.Equal(UIScreenName.Battle, Screen);
        Assert.False(Shown("GameplayUI/Canvas/MiniMap/Paper"));

        // The player's mark on the micro map that stays visible on the battle screen.
        var mark = GameObject.Find("GameplayUI/Canvas/Battle/MicroMap/Viewport/Contents/Player").transform.GetChild(0);
        var before = mark.localPosition;
        Hold(KeyCode.D, 1f);
        Seconds(1);
        // The mark moved while the full map was closed.
        Assert.NotEqual(before, mark.localPosition);
    }

    // the key that closes a screen is not read again by the gameplay in that frame (the screen stays closed), and
    // the key that opens one does not close it, whichever of the interface and the gameplay input reads first
    [Fact]
    public void KeyThatClosesAScreenDoesNotOpenItAgain()
    {
        PlayNewStoryFromMenu();
        for (int order = 0; order < 2; order++)
        {
            if (order == 1)
            {
                // the interface keys are now read after the gameplay's
                Object.Destroy(GameObject.Find("GlobalInputManager"));
                // Unity destroys the object at the end of the frame, so the new manager is created
                // only after a frame has passed.
                Frames(1);
                GlobalInputManager.Initialize();
            }
            foreach (var (key, screen) in new[] { (KeyCode.J, UIScreenName.Quests), (KeyCode.Escape, UIScreenName.Pause) })
            {
                Press(key);
                Assert.Equal(screen, Screen);
                Press(key);
                // The second press of the same key closes the screen. If the gameplay input also
                // read it, the screen would open again.
                Assert.Equal(UIScreenName.Battle, Screen);
                // Closing the pause screen must leave time running.
                Assert.Equal(1, Time.timeScale);
            }
        }
    }

    // the room's walls stop the player walking from its middle toward each of its sides
    [Fact]
    public void WallsKeepThePlayerInTheRoom()
    {
        PlayNewStoryFromMenu();
        var room = Player.currentRoom;
        var middle = Player.transform.position;
        foreach (var key in new[] { KeyCode.A, KeyCode.W, KeyCode.D, KeyCode.S })
        {
            // Each direction starts from the middle, so one wall is tested at a time.
            Player.transform.position = middle;
            // Four seconds of walking would carry the player past the wall if it did not stop him.
            Hold(key, 4f);
            // The position is converted to a tile relative to the room's own origin, so it can be
            // checked against the room's rect.
            var tile = room.config.roomCoord((Vector2)Player.transform.position - room.GlobalPos);
            Assert.True(room.config.rect.Contains(tile), key + ": " + tile);
            Assert.Same(room, Player.currentRoom);
        }
    }
}
