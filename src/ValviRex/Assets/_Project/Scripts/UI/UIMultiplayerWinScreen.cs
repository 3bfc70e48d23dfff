/*
 * Runs the multiplayer win screen. On show it takes screen input, disables gameplay input and
 * switches to the UI cursor. Restart reloads the saved profile and asks the network controller to
 * reconnect after the win, and it loads the gameplay scene behind a loading screen only on
 * success. Exit and main menu fade out sound and screen first, while the multiplayer menu option
 * leaves at once.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIMultiplayerWinScreen : UIScreenTemplate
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

    public void RestartMultiplayerGame()
    {
        Time.timeScale = 1f;

        PlayerProfileController.SetUserProfile(SaveSystem.LoadUserCurrentProfile());
        // A false result changes nothing here; custom network events are turned off only after a
        // successful reconnect.
        PUN2Controller.Instance.ReconnectAfterWin(delegate (bool result)
        {
            if (result)
            {
                PUN2Controller.Instance.DisableCustomPUN2Events();
                Time.timeScale = 1f;
                LoadingScreen.ShowScreen(delegate
                {
                    SceneLoader.LoadGamePlayScene();
                    Time.timeScale = 1f;
                });
            }
        });        
    }

    public void ExitGame()
    {
        Time.timeScale = 1f;
        Sounds.TypeMixerContainer.Instance.FadeOutVolume(0.45f);
        UIFade.Instance.FadeOut(Color.black, delegate
        {
            GamePlayStateManager.Inst.Exit();
        }, 0.45f);
    }

    public void ReturnMultiplayerMenu()
    {
        Time.timeScale = 1f;
        PUN2Controller.Instance.LeaveGameToMenu();
    }

    public void ReturnMainMenu()
    {
        Time.timeScale = 1f;
        Sounds.TypeMixerContainer.Instance.FadeOutVolume(0.45f);
        UIFade.Instance.FadeOut(Color.black, delegate
        {
            GamePlayStateManager.Inst.ReturnMainMenu();
        }, 0.45f);
    }
}
