using AsusAuraEffects;
using Localization;
using UnityEngine;

/// <summary>
/// Описание экрана главного меню
/// </summary>
public class UIMainMenuScreen : UIScreenTemplate
{
    /// <summary>
    /// Контент с ссылками менюшки
    /// </summary>
    public RectTransform content;

    /// <summary>
    /// Корневой элемент для создания меню в соответствии со стилем экрана ТВ
    /// </summary>
    public RectTransform root;

    /// <summary>
    /// Кнопки взаимодейсвтия с интрефейсом
    /// </summary>
    public GameObject continueButton;

    /// <summary>
    /// Музыка
    /// </summary>
    public AudioClip mainMenuMusic;

    /// <summary>
    /// Set once and never cleared here, so the menu music starts only on the first show and is not
    /// restarted on later returns to this screen.
    /// </summary>
    private bool musicPlaying;

    protected override void OnShow(UIScreenArgs args = null)
    {
        // Rechecked on every show, so the continue button follows the current
        // MissionController.isCanContinue.
        continueButton.SetActive(MissionController.isCanContinue);
        GlobalInputManager.SetActiveCursor(CursorType.UI);

        if (!musicPlaying)
        {
            SoundManager.Instance.StartMusic(mainMenuMusic);
            musicPlaying = true;
        }

        AsusAuraController.Instance.MenuActivity();
    }

    protected override void OnHide(bool isHideView = true)
    {

    }

    /// <summary>
    /// Вызывает меню создания нового сохранения
    /// </summary>
    public void NewStory()
    {               
        UIScreenManager.Instance.Show(UIScreenName.CreateCharacter);
    }

    /// <summary>
    /// Вызывает возобновление/продолжение игры
    /// </summary>
    public void ContinueStory()
    {
        // Screens are hidden and the mission resumes only after the fade to black completes.
        UIFade.Instance.FadeOut(Color.black, () =>
        {
            UIScreenManager.Instance.HideAll();
            MissionController.ContinueMission();
        });
    }

    /// <summary>
    /// Вызывает меню выбора адреса для создания/подключения к мультиплееру
    /// </summary>
    public void StartMultiplayerMenu()
    {
        UIScreenManager.Instance.Show(UIScreenName.MultiplayerFirstMenu);
    }

    /// <summary>
    /// Вызывает меню настроек игры
    /// </summary>
    public void Options()
    {
        UIScreenManager.Instance.Show(UIScreenName.GameOptions);
    }

    /// <summary>
    /// Запрашивает закрытие и выход из игры
    /// </summary>
    public void RequestExit()
    {
        // Declining shows the main menu again; accepting fades out before exiting.
        UIRequestScreen.ShowRequest(false, new UIRequestArgs()
        {
            message = Localization.LocalizationManager.GetText(479),
            OnYes = () => { ExitGame(); },
            OnNo = () => { UIScreenManager.Instance.Show(UIScreenName.MainMenu);                              }
        });
    }

    /// <summary>
    /// Действие при нажатии на кнопку "Отправить отзыв об игре"
    /// </summary>
    public void OnGiveFeedbackButton()
    {
        Application.OpenURL("https://docs.google.com/forms/d/e/FEEDBACK_FORM_ID_PLACEHOLDER/viewform");
    }

    /// <summary>
    /// Завершение игры
    /// </summary>
    private void ExitGame()
    {
        // The game exits only inside the fade callback, after the screen is fully black.
        UIFade.Instance.FadeOut(Color.black, () =>
        {
            UIScreenManager.Instance.HideAll();
            Game.Exit();
        });
    }
}
