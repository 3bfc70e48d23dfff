/*
 * Button handlers for restarting, exiting, returning to the main menu or switching back to the
 * Battle UI element. Every path sets Time.timeScale to 1 except the direct reload when no mission
 * is active. Exit and menu return fade the audio and the screen to black and act in the fade's
 * callback.
 */
using UnityEngine;

public class UIGameCommonButtons : MonoBehaviour
{
    public void RestartGamePlay()
    {
        if (MissionController.currentMission != null)
        {
            Time.timeScale = 1;
            LoadingScreen.ShowScreen(() => {
                SceneLoader.LoadGamePlayScene();
            });
            return;
        }
        
           SceneLoader.LoadGamePlayScene();

    }

    public void Exit()
    {
        Time.timeScale = 1;

        Sounds.TypeMixerContainer.Instance.FadeOutVolume();
        UIFade.Instance.FadeOut(Color.black, () =>
        {
            GamePlayStateManager.Inst.Exit();
        } , 0.45f);
    }

    public void ReturnMainMenu()
    {
        Time.timeScale = 1;

        Sounds.TypeMixerContainer.Instance.FadeOutVolume();
        UIFade.Instance.FadeOut(Color.black, () =>
        {
            GamePlayStateManager.Inst.ReturnMainMenu();

        }, 0.45f);
    }

    public void ReturnToButtleScreen()
    {
        GameplayUIManager.Inst.ShowUIElement("Battle");
    }
}
