using Xunit;

// Where the stand-ins answer as their hosts do: a console command that throws, a co-op game left for the menu, where
// co-op spawn points land
public class HostTests : GameTest
{
    // a command that throws prints its exception, as Unity logs one from a callback, and the console goes on
    [Fact]
    public void ACommandThatThrowsIsLoggedAndTheNextLineAnswers()
    {
        PlayNewStoryFromMenu();
        string printed = Printed(() => Assert.Null(Run("quest_add 9 9")));
        Assert.Contains("[Exception] System.IndexOutOfRangeException", printed);
        Assert.Equal("successful", Run("add_money 5"));
    }

    // the pause menu's Main menu leaves the co-op game (disconnecting); the menu's Multiplayer then creates another
    // game, and nothing throws on the way
    [Fact]
    public void LeavingACoopGameForTheMenuAndCreatingAnotherThrowsNothing()
    {
        ToLobby();
        Run("click Play");
        CreateCoopGame();
        string printed = Printed(() =>
        {
            Run("key Escape");
            Assert.Null(Run("click Pause/Content/MainMenu"));
            Assert.Null(Run("click Yes"));
            Seconds(3);
            Assert.Null(Run("click Multiplayer"));
            Seconds(1);
            Run("click Play");
            CreateCoopGame();
        });
        Assert.DoesNotContain("[Exception]", printed);
        Assert.Equal("P2CInGame", P2C._connectionState);
    }

    // a co-op start places the player at a walkable point of the first room: inside it, game after game
    [Fact]
    public void CoopStartsPlaceThePlayerInsideTheFirstRoom()
    {
        ToLobby();
        Run("click Play");
        for (int i = 0; i < 12; i++)
        {
            CreateCoopGame();
            var first = ZoneManager.Instance.roomCatalog[0];
            Assert.True(first.IsPointWithinRoomWC(Player.transform.position), "start " + i + ": " + Player.transform.position);
            P2C.LeaveGameToMenu();
            Seconds(1);
            Run("click Multiplayer");
            Run("click Play");
        }
    }
}
