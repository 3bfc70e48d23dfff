using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Класс, описывающий экран выбора игры
/// </summary>
public class UIMultiplayerChooseGame : UIScreenTemplate
{
    #region INSPECTOR FIELDS

    /// <summary>
    /// Описание цвета текста правого блока интерфейсных клавиш
    /// </summary>
    [Space]
    public UIScreenDescriptionInpuKey back;

    /// <summary>
    /// Ссылка на блок кнопок
    /// </summary>
    [Tooltip("Ссылка на блок кнопок")]
    public GameObject buttonsGroup;

    /// <summary>
    /// Ссылка на строку с именем персонажа
    /// </summary>
    [Tooltip("Ссылка на строку с именем персонажа")]
    public TMP_Text chrNameTitle;

    #endregion

    #region FIELDS

    /// <summary>
    /// Действие клавиши, отвечающей за выход
    /// </summary>
    private UIScreenInputAction backAction;

    /// <summary>
    /// Source of the localized character names shown in the title.
    /// </summary>
    private SelectableCharacterList characters;

    #endregion

    #region METHODS

    public override void Init()
    {
        base.Init();

        characters = new SelectableCharacterList();
        // The Back key leads to the first multiplayer menu, the same as the Back button.
        backAction = new UIScreenInputAction(OnBackButton, InterfaceActionKey.Back);
        InitDescriptionKey(back);                                           
        InitInputActions(backAction);                   // инициализация действия клавиши отмены
    }

    protected override void OnShow(UIScreenArgs args = null)
    {
        base.OnShow(args);

        //  когда игрок выходит из текущей игры, у PUN2Controller есть при себе CharacterType из этой игры. 
        //  Если в следущей игре он создает лобби или присоединяется из главного меню, который по дефолту имеет тип персонажа None, то в лобби он подключается с этим типом, что порождает ошибки.
        //  Этот метод решает проблему.
        //  Метод будет перезаписывать CharacterType в PUN2Controller из фактического (текущего) PlayerProfileData данного инстанса игры.
        PUN2Controller.Instance.FixCharacterType();

        // The title follows the profile's current character, the same value FixCharacterType
        // copies into PUN2Controller.
        CharacterType characterType = PlayerProfileController.CurrentCharacter;
        chrNameTitle.text = characters.GetLocalizedName(characterType);
    }

    /// <summary>
    /// Метод обработки нажатия на кнопку выхода
    /// </summary>
    public void OnBackButton()
    {
        UIScreenManager.Instance.Show(UIScreenName.MultiplayerFirstMenu);
    }

    /// <summary>
    /// Метод обработки нажатия на кнопку смены персонажа
    /// </summary>
    public void OnChangeCharacterButton()
    {
        // The character is chosen on the first multiplayer menu, so this button opens the same
        // screen as Back.
        UIScreenManager.Instance.Show(UIScreenName.MultiplayerFirstMenu);
    }

    /// <summary>
    /// Метод обработки нажатия на кнопку "Join_server"
    /// Вызывает экран вывода списка серверов
    /// </summary>
    public void OnJoinGameButton()
    {
        UIScreenManager.Instance.Show(UIScreenName.MultiplayerJoinGame);
    }

    /// <summary>
    /// Метод обработки нажатия на кнопку "Create_server"
    /// Вызывает экран создания сервера
    /// </summary>
    public void OnCreateGameButton()
    {
        UIScreenManager.Instance.Show(UIScreenName.MultiplayerCreateGame);
    }

    #endregion
}
