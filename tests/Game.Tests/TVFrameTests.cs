using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class TVFrameTests : GameTest
{
    // the menu is drawn on the TV (UIMainMenuTV); a click on the TV frame's screen (MainMenuTVFrame's converter,
    // set up in its Start) is carried to the menu button at the same place of the TV picture. The frame's on animation
    // (its event TVOn) has played the TV's on effect: the glitch over the TV picture is off.
    [Fact]
    public void ClickOnTheTVFrameReachesTheMenuButton()
    {
        ToMainMenu();
        Assert.False(UIMainMenuTV.Inst.disableViewEffect.enabled);
        var screen = GameObject.Find("MainMenuScene/TVFrame/Screen");
        var feedback = GameObject.Find("MainMenuScene/Canvas/MainMenu/Content/Feedback");
        // the frame's screen is the middle half of the display and shows the whole TV picture
        var at = feedback.transform.position;
        // A quarter of the display plus half the button's position. With a 1920x1080 display and
        // the button at (800, 400), the mouse goes to (880, 470).
        Input.SetMousePosition(new Vector3(Screen.width / 4f + at.x / 2, Screen.height / 4f + at.y / 2));
        var pointer = new PointerEventData(EventSystem.current);
        // The pointer enters the screen first and a frame passes before the click is sent.
        ExecuteEvents.Execute<IPointerEnterHandler>(screen, pointer, (h, d) => h.OnPointerEnter(pointer));
        Frames(1);
        ExecuteEvents.Execute(screen, pointer, ExecuteEvents.pointerClickHandler);
        Assert.StartsWith("https://docs.google.com/forms/", Application.lastOpenedURL);
        Assert.Same(feedback, EventSystem.current.currentSelectedGameObject);
    }
}
