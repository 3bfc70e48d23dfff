using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    // S1: the start loads the main menu scene, whose UIMainMenuManager initialises the game (items from Resources "Data").
    [Fact]
    public void MainMenuInitialisesTheGame()
    {
        SceneManager.LoadScene("MainMenu");
        Seconds(1);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.False(Game.isNeedInitializeGame);
        Assert.NotNull(DataBaseManager.GetItem("AidKit_Small"));
    }
}
