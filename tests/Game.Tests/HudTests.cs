using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// H1 HUD pieces, V1 camera, U1 requests, L1 language, Q2 comics: what issue 28 found missing or acting twice.
public class HudTests : GameTest
{
    // Q2: the intro comics by keys: E pages on, the arrows highlight an answer, one E answers it and its page shows
    // (the press does not also turn that page); the next E closes the comics
    [Fact]
    public void ComicsAnswerByKeysShowsItsPage()
    {
        SceneManager.LoadScene("MainMenu");
        Seconds(4.5f);
        var comics = ComicsController.Instance;
        Press("E");
        Press("DownArrow");
        Press("UpArrow");
        Assert.Equal("Answer #1", UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);
        Press("E");
        Assert.Equal("Accepted", comics.CurrentComics.Cursor);
        Press("E");
        Assert.Null(comics.CurrentComics);
        Assert.True(Shown("MainMenuScene/Canvas/MainMenu/Content/NewStory"));
    }

    // U1: a yes/no request by keys: Yes is selected, the right arrow goes to No, Return answers; Return on Yes quits
    [Fact]
    public void RequestIsAnsweredByKeys()
    {
        ToMainMenu();
        Run("click Exit");
        Assert.Equal("Yes", UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);
        Press("RightArrow");
        Press("Return");
        Assert.False(Shown("UIRequestScreen(Clone)/Window"));
        Assert.True(Shown("MainMenuScene/Canvas/MainMenu/Content/NewStory"));
        Run("click Exit");
        Press("Return");
        Seconds(2);
        Assert.True(EngineLoop.QuitRequested);
    }
}
