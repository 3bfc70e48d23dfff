using Achievements;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Localization;

/// <summary>
/// Экран создания персонажа
/// </summary>
public class UICreateCharacterScreen : UIScreenTemplate
{
    #region INSPECTOR

    [Space]
    public Button enterNameButton;
    public TMP_InputField inputField;

    public UIScreenDescriptionInpuKey back;
    public UIScreenDescriptionInpuKey enterName;
    public UIScreenDescriptionInpuKey saveText;
    public UIScreenDescriptionInpuKey cancelText;

    #endregion

    #region FIELDS

    private UIScreenInputAction backAction;
    private UIScreenInputAction enterNameAction;
    private UIScreenInputAction saveTextAction;
    private UIScreenInputAction cancelTextAction;

    private bool inputFieldSelected;
    private string lastEnteredName;

    private string nameInputPromptString; 

    #endregion

    #region METHODS

    public override void Init()
    {
        base.Init();

        backAction = new UIScreenInputAction(Back, InterfaceActionKey.Back);
        // Has no key of its own; it is active only while the name button is selected.
        enterNameAction = new UIScreenInputAction(ActivateInputField, default(InterfaceActionKey));
        // Save and cancel start off and are on only while the field is being edited. Cancel shares
        // the Back key with backAction, and the two are always switched in opposite directions.
        saveTextAction = new UIScreenInputAction(SaveNameText, InterfaceActionKey.Action2) { isActive = false };
        cancelTextAction = new UIScreenInputAction(ClearNameText, InterfaceActionKey.Back) { isActive = false };

        InitDescriptionKey(back);
        InitInputActions(backAction);
    }

    protected override void OnShow(UIScreenArgs args = null)
    {
        base.OnShow(args);

        // save name input prompt string that displayed in field after opening this screen
        nameInputPromptString = inputField.textComponent.text;
    }

    /// <summary>
    /// Проталкивает выбор профиля ик нему
    /// </summary>
    public void StartGame()
    {
        SetActiveDescriptionKey(false);

        PlayerProfileData playerProfileData = PlayerProfileData.GetDefault();
        // A new profile starts its mission at the main menu's start zone.
        playerProfileData.mission = new PlayerProfileMission(new ZoneList(UIMainMenuManager.Inst.startZone));
        playerProfileData.profileSettings.gameDifficultyType = UISelectDifficultyScreen.currentSelectDifficulty;

        string inputFieldTxt = inputField.text;
        // A typed name wins. With an empty field, a random name is used only when the current
        // profile has no real name; otherwise the name from GetDefault stays.
        if (!string.IsNullOrEmpty(inputFieldTxt))
        {
            playerProfileData.profileSettings.profileName = inputFieldTxt;
        }
        else if (!IsPlayerNameSaved)
        {
            playerProfileData.profileSettings.profileName = GetRandomCharacterName();
        }

        // The profile is written before its hash and before the fade, so the mission starts from
        // stored data.
        SaveSystem.SavePlayerProfileData(playerProfileData);
        SaveSystem.SaveCurrentPlayerProfileHash(PlayerProfileController.Profile);
        GlobalInputManager.SetActiveCursor(CursorType.None);

        // Each new game clears the altar usage mark.
        AchievementsController.achievements.useNoAltars.ResetAltarUsageMark();

        // The screens are hidden and the mission is started only once the screen is black.
        UIFade.Instance.FadeOut(Color.black, () =>
        {
            UIScreenManager.Instance.HideAll();
            MissionController.StartNewMission(playerProfileData);
        });
    }

    public void Back()
    {
        UIScreenManager.Instance.Show(UIScreenName.MainMenu);
    }

    #region INTRO

    private static string _comicsIntroAssetPath = "Comics/Intro comics";

    private void StartMissionThroughIntro(PlayerProfileData playerProfileData)
    {
        UIFade.Instance.FadeOut(Color.black, () =>
        {
            UIScreenManager.Instance.HideAll();
            // Subscribed before the comics run. OnCloseIntro unsubscribes itself after starting
            // the mission, so a later close does not start another one.
            UIComicsWindow.OnCloseWindow += OnCloseIntro;
            UIFade.Instance.FadeIn(() => {
                var playableIntro = Resources.Load<Comics>(_comicsIntroAssetPath);
                if (playableIntro)
                {
                    Debug.Log("Start Intro Comics");
                    UIComicsWindow.inst.transform.SetAsLastSibling();
                    ComicsController.Instance.RunComics(playableIntro);
                }
                else
                    Debug.LogError("Unable to find intro comics by path: \"" + _comicsIntroAssetPath + "\"");
            }, 1.0f);
        }, 1.0f, false);

        void OnCloseIntro()
        {
            UIFade.Instance.FadeOut(Color.black, () =>
            {
                UIScreenManager.Instance.HideAll();
                MissionController.StartNewMission(playerProfileData);
                UIComicsWindow.OnCloseWindow -= OnCloseIntro;
            });
        }
    } 

    #endregion

    /// <summary>
    /// Проверяет был ли выбран интерактивный элемент для ввода имени игрока
    /// </summary>
    /// <param name="item"> Поле для взаимодействия с интерактивным элементом </param>
    private void CheckInputFieldSelected(Selectable item)
    {
        // Only the name button turns on the name option and its action.
        inputFieldSelected = item == enterNameButton;
        enterName.SetStateAndApplyView(inputFieldSelected);                                 // включаем/выключаем отображение опции интерфейса, отвечающей за ввод имени
        enterNameAction.isActive = enterName.state;                                         // включем/выключаем действие на ввод имени
    }

    public void ActivateInputField()
    {
        SetBasicInterfaceActionsActive(false);                                              // выключаем основные опции интерфейса
        navigation.DisableGroup();                                                          // выключаем взаимодействие с интерактивными елементами 
        inputField.enabled = true;                                                          // включаем ввод имени в поле
        inputField.ActivateInputField();                                                    // перемещаем фокус на поле ввода
        inputField.MoveTextEnd(shift: false);                                               // перемещаем каретку в конец написанного имени
        // The 0.1 s wait keeps the key press that opened the field from being taken as save or
        // cancel.
        WaitBeforeAction(0.1f, () => SetInputFieldInterfaceActionsActive(true));            // включаем опции интерфейса для поля ввода
    }

    /// <summary>
    /// Сохраняет имя в поле ввода
    /// </summary>
    private void SaveNameText()
    {
        SetBasicInterfaceActionsActive(true);                                               // включаем основные опции интерфейса
        SetInputFieldInterfaceActionsActive(false);                                         // выключаем опции интерфейса для поля ввода
        DeactivateInputField(saveText: true);                                               // сохраняем имя
    }

    /// <summary>
    /// Вызывает отмену имени
    /// </summary>
    private void ClearNameText()
    {
        SetBasicInterfaceActionsActive(true);                                               // включаем основные опции интерфейса
        SetInputFieldInterfaceActionsActive(false);                                         // выключаем опции интерфейса для поля ввода
        DeactivateInputField(saveText : false);                                             // вызываем отмену имени
    }

    /// <summary>
    /// Деактивирует ввод имени в поле
    /// </summary>
    /// <param name="saveText"> Параметр, отвечающий за сохранение имени </param>
    private void DeactivateInputField(bool saveText)
    {
        if (saveText)
        {
            // Cancel restores the last saved name. Before any save it is unset, so cancel then
            // leaves the field without a name.
            lastEnteredName = inputField.text; 
        }
        else
        {
            inputField.text = lastEnteredName; 
        }

        inputField.DeactivateInputField();                                                  // отключаем фокус на поле
        inputField.enabled = false;                                                         // выключаем ввод имени в поле
        navigation.EnableGroup(enterNameButton.gameObject);                     // включаем взаимодействие с интерактивными елементами

        // The prompt text is put back into the text component when the field is left empty.
        if (string.IsNullOrEmpty(inputField.text)) 
        {
            inputField.textComponent.text = nameInputPromptString;
        }
    }

    #region INTERFACE

    /// <summary>
    /// Включает/выключает основные опции интерфейса
    /// </summary>
    private void SetBasicInterfaceActionsActive(bool active)
    {
        back.SetStateAndApplyView(active);                                          // включаем/выключаем опции интерфейса, отвечающие за взаимодействие с интерфейсом                                  
        backAction.isActive = back.state;                                           // включаем/выключаем соответсвующие нажатия

        enterName.SetStateAndApplyView(active);                                     // включаем/выключаем опции интерфейса, отвечающие за ввод имени
        enterNameAction.isActive = enterName.state;                                 // включаем/выключаем соответсвующие нажатия        
    }
    
    /// <summary>
    /// Включает/выключает опции интерфейса для поля ввода имени
    /// </summary>
    private void SetInputFieldInterfaceActionsActive(bool active)
    {
        saveText.SetStateAndApplyView(active);                                      // включаем/выключаем опции интерфейса, отвечающие за сохранение имени
        saveTextAction.isActive = saveText.state;                                   // включаем/выключаем соответсвующие нажатия

        cancelText.SetStateAndApplyView(active);                                    // включаем/выключаем опции интерфейса, отвечающие за закрытие поля ввода имени
        cancelTextAction.isActive = cancelText.state;                               // включаем/выключаем соответсвующие нажатия
    }

    #endregion

    private string GetRandomCharacterName()
    {
        // The upper bound of the integer Random.Range is excluded, so the names run from player1
        // to player999.
        return "player" + Random.Range(1, 1000).ToString();
    }

    /// <summary>
    /// Определяет, было ли сохранено имя игрока
    /// </summary>
    public bool IsPlayerNameSaved
    {
        get
        {
            var name = PlayerProfileController.Profile.profileSettings.profileName;
            // "Unnamed_Player" counts as no name.
            return !string.IsNullOrEmpty(name) && name != "Unnamed_Player";
        }
    }

    #endregion
}
