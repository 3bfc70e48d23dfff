using UnityEngine;

/// <summary>
/// Первый экран сетевой игры: выбор персонажа и имени игрока (UIMultiplayerCharacterPanel).
/// Пока открыто меню сетевой игры, PUN2Controller подключается к лобби
/// </summary>
public class UIMultiplayerFirstMenuScreen : UIScreenTemplate
{
    #region INSPECTOR FIELDS

    [Space]
    public UIScreenDescriptionInpuKey back;

    [Tooltip("Панель выбора персонажа")]
    public UIMultiplayerCharacterPanel characterPanel;

    #endregion

    #region FIELDS

    private UIScreenInputAction backAction;
    private UIScreenInputAction enterAction;
    private UIScreenInputAction moveUpAction;
    private UIScreenInputAction moveDownAction;

    #endregion

    #region METHODS

    public override void Init()
    {
        base.Init();

        backAction = new UIScreenInputAction(OnBackAction, InterfaceActionKey.Back);
        // Enter and the up and down keys go straight to the character panel. Only Back is handled
        // by this screen.
        enterAction = new UIScreenInputAction(characterPanel.OnEnterAction, InterfaceActionKey.Action1);
        moveUpAction = new UIScreenInputAction(characterPanel.OnMoveUpAction, InterfaceActionKey.MoveUp);
        moveDownAction = new UIScreenInputAction(characterPanel.OnMoveDownAction, InterfaceActionKey.MoveDown);
        InitDescriptionKey(back);
        InitInputActions(backAction, enterAction, moveUpAction, moveDownAction);
    }

    protected override void OnShow(UIScreenArgs args = null)
    {
        base.OnShow(args);

        // Every show of this screen puts PUN2Controller into its menu state.
        PUN2Controller.Instance.SetInMenuState();
        characterPanel.OnShow();
    }

    protected override void OnHide(bool isHideView = true)
    {
        // Closes the panel opened by characterPanel.OnShow in OnShow.
        characterPanel.OnHide();
    }

    /// <summary>
    /// Кнопка "Играть": экран выбора игры (создать или присоединиться)
    /// </summary>
    public void OnPlayButton()
    {
        UIScreenManager.Instance.Show(UIScreenName.MultiplayerStart);
    }

    /// <summary>
    /// Кнопка "Назад": отключение от сервера и возврат в главное меню
    /// </summary>
    public void OnBackButton()
    {
        // Leaving through Back puts PUN2Controller into its idle state before the main menu opens.
        PUN2Controller.Instance.SetIdleState();
        UIScreenManager.Instance.Show(UIScreenName.MainMenu);
    }

    private void OnBackAction()
    {
        // Back first goes to the panel's own escape while the panel is active. Only otherwise does
        // it leave the multiplayer menu.
        if (characterPanel.IsActive)
            characterPanel.OnEscapeAction();
        else
            OnBackButton();
    }

    #endregion
}
