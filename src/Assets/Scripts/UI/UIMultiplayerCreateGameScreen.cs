/*
 * Screen for creating a co-op game. Init must run before OnShow, because SetProgress uses the back
 * action created there. OnShow fills the input field with the game name stored in the profile and
 * shows the buttons. The create button stores the typed name in the profile, shows the progress
 * label and asks PUN2Controller to create and join the game. A successful join then loads the
 * gameplay scene behind the loading screen.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// Экран создания сетевой игры: имя игры, создание и вход в неё
/// </summary>
public class UIMultiplayerCreateGameScreen : UIScreenTemplate
{
    #region INSPECTOR FIELDS

    [Space]
    public UIScreenDescriptionInpuKey back;

    [Tooltip("Поле ввода имени игры")]
    public TMP_InputField gameNameInputField;

    [Tooltip("Ссылка на блок кнопок")]
    public GameObject buttonsGroup;

    [Tooltip("Надпись о создании игры")]
    public GameObject progress;

    #endregion

    private UIScreenInputAction backAction;

    #region METHODS

    public override void Init()
    {
        base.Init();

        // SetProgress reads backAction, so it has to exist before the first OnShow.
        backAction = new UIScreenInputAction(OnBackButton, InterfaceActionKey.Back);
        InitDescriptionKey(back);
        InitInputActions(backAction);
    }

    protected override void OnShow(UIScreenArgs args = null)
    {
        base.OnShow(args);

        gameNameInputField.text = PlayerProfileController.Profile.gameName;
        SetProgress(false);
    }

    /// <summary>
    /// Кнопка "Создать": игра создаётся на сервере, после входа в неё загружается игровая сцена
    /// </summary>
    public void OnCreateGameButton()
    {
        string gameName = gameNameInputField.text;
        // An empty field leaves the name already stored in the profile unchanged.
        if (!string.IsNullOrEmpty(gameName))
            PlayerProfileController.Profile.gameName = gameName;

        SetProgress(true);
        PUN2Controller.Instance.CreateAndJoinGame(OnGameJoined);
    }

    public void OnBackButton()
    {
        UIScreenManager.Instance.Show(UIScreenName.MultiplayerStart);
    }

    private void OnGameJoined(bool joined)
    {
        if (joined)
            LoadingScreen.ShowScreen(SceneLoader.LoadGamePlayScene);
    }

    private void SetProgress(bool inProgress)
    {
        // While the request is running, the back key and the buttons are off and only the progress
        // label is shown.
        backAction.isActive = !inProgress;
        buttonsGroup.SetActive(!inProgress);
        progress.SetActive(inProgress);
    }

    #endregion
}
