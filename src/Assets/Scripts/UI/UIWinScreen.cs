/*
 * End-of-mission screen that takes over input with the UI cursor and offers restart, return to
 * main menu and exit. Unlike the pause menu, these buttons act at once without a confirmation
 * dialog.
 */
using Localization;
using LowDefBattle;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIWinScreen : UIScreenTemplate
{
   
    protected override void OnShow(UIScreenArgs screenArgs = null)
    {
        EnableInput();
        GamePlayStateManager.Inst.DisableInput();
        GlobalInputManager.SetActiveCursor(CursorType.UI);
    }

    public override void Init()
    {
        base.Init();
        isControlInput = true;
    }

    public void RestartGamePlay()
    {
        RestartGamePlayAction();
    }

    public void Exit()
    {
        ExitGame();
    }

    public void ReturnMainMenu()
    {
        // Time scale returns to 1, and the audio fades over the same 0.45 seconds as the black
        // screen fade before the main menu loads.
        Time.timeScale = 1.0f;
        Sounds.TypeMixerContainer.Instance.FadeOutVolume(0.45f);
        UIFade.Instance.FadeOut(Color.black, () => { GamePlayStateManager.Inst.ReturnMainMenu(); }, 0.45f);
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

    private void RestartGamePlayAction()
    {
        UIScreenManager.Instance.HideAll();

        // Restart reloads the gameplay scene without reloading the saved profile, and uses a
        // loading screen only when a mission is active.
        if (MissionController.currentMission != null)
        {
            Time.timeScale = 1.0f;
            LoadingScreen.ShowScreen(() =>
            {
                SceneLoader.LoadGamePlayScene();
            });
        }
        else
        {
            SceneLoader.LoadGamePlayScene();
        }
    }

    private void ExitGame()
    {
        Time.timeScale = 1.0f;
        Sounds.TypeMixerContainer.Instance.FadeOutVolume(0.45f);
        UIFade.Instance.FadeOut(Color.black, () => { GamePlayStateManager.Inst.Exit(); }, 0.45f);
    }
}
