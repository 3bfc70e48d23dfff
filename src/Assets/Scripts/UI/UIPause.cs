/*
 * Pause menu shown during gameplay. OnShow pauses the game, disables gameplay input and switches
 * to the UI cursor. It shows the return-to-save-room button only when both Init's zone check and
 * the current room state allow it. Restart, main menu, save room and exit all go through
 * ShowRequest: Yes runs the matching action and No reopens the Pause screen. The fade-out actions
 * reset Time.timeScale to 1 before fading audio and screen.
 */
using Localization;
using LowDefBattle;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIPause : UIScreenTemplate
{
    public RectTransform content;
    public RectTransform root;
    public UIScreenDescriptionInpuKey closeButtonDescription;
    public UIOptionsScreen option;

    public GameObject returnToSaveRoom;
    private bool isCanActiveReturnButton;

    public override void Init()
    {
        base.Init();
        // This is read once per Init, so it reflects the zone at Init time rather than at each
        // show. A null current mission disables the button.
        isCanActiveReturnButton = MissionController.currentMission != null && MissionController.currentMission.zoneList.CurrentZoneAllowMenuLeave;
        isControlInput = true;

        this.InitDescriptionKey(closeButtonDescription);
        this.InitInputActions(new UIScreenInputAction(Close, InterfaceActionKey.Back));
    }

    protected override void OnShow(UIScreenArgs screenArgs = null)
    {
        GamePlayStateManager.Inst.SetPause(true);
        GamePlayStateManager.Inst.DisableInput();
        GlobalInputManager.SetActiveCursor(CursorType.UI);

        var room = ZoneManager.Instance.actualLocation as Room;
        // A location that is not a Room counts as complete, so only an unfinished Room hides the
        // button.
        bool isRoomAreComplete = room == null || room.IsComplete;
        returnToSaveRoom.gameObject.SetActive(isCanActiveReturnButton && isRoomAreComplete);

        this.EnableInput();
    }

    protected override void OnHide(bool isHideView = true)
    {

    }

    public void Close()
    {
        DisableInput();
        GameplayUIManager.Inst.Show(UIScreenName.Battle);
    }

    public void ShowOptions()
    {
        option.ShowOptions();
    }

    public void ShowRequest(System.Action callback)
    {
        UIRequestScreen.ShowRequest(false, new UIRequestArgs
        {
            message = LocalizationManager.GetText(479),
            OnYes = callback,
            OnNo = () => { UIScreenManager.Instance.Show(UIScreenName.Pause); }
        }
           );
    }

    public void RestartGamePlay()
    {
        ShowRequest(RestartGamePlayAction);
    }

    private void RestartGamePlayAction()
    {
        Debug.Log("Restarting game");
        UIScreenManager.Instance.HideAll();
        ZoneManager.gameIsRestarted = true;

        // With a mission, time is unfrozen and the profile is reloaded from the save behind a
        // loading screen before the scene loads. Without a mission, the scene loads directly.
        if (MissionController.currentMission != null)
        {
            Time.timeScale = 1.0f;
            LoadingScreen.ShowScreen(() =>
            {
                PlayerProfileController.SetUserProfile(SaveSystem.LoadUserCurrentProfile());
                SceneLoader.LoadGamePlayScene();
            });
        }
        else
        {
            SceneLoader.LoadGamePlayScene();
        }
    }
    public void ReturnMainMenu()
    {
        ShowRequest(ReturnMainMenuAction);
    }

    private void ReturnMainMenuAction()
    {
        Time.timeScale = 1.0f;
        // Audio and screen both fade out over 0.45 seconds before the state manager switches to
        // the main menu.
        Sounds.TypeMixerContainer.Instance.FadeOutVolume(0.45f);
        UIFade.Instance.FadeOut(Color.black, () => { GamePlayStateManager.Inst.ReturnMainMenu(); }, 0.45f);
    }

    public void ReturnToSaveRoom()
    {
        ShowRequest(ReturnToSaveRoomAction);
    }

    private void ReturnToSaveRoomAction()
    {
        Time.timeScale = 1.0f;
        Sounds.TypeMixerContainer.Instance.FadeOutVolume(0.45f);
        UIFade.Instance.FadeOut(Color.black, () => { GamePlayStateManager.Inst.ReturnToSaveRoom(); }, 0.45f);
    }


    public void Exit()
    {
        ShowRequest(ExitGame);
    }

    private void ExitGame()
    {
        Time.timeScale = 1.0f;
        Sounds.TypeMixerContainer.Instance.FadeOutVolume(0.45f);
        UIFade.Instance.FadeOut(Color.black, () => { GamePlayStateManager.Inst.Exit(); }, 0.45f);
    }
}
