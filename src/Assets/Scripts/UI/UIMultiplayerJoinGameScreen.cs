/*
 * Lists the rooms of the lobby as buttons and joins one of them by name, or a random room. OnShow
 * subscribes FillGameList to the controller's list-change event and fills the list at once; OnHide
 * unsubscribes. A click stores the room name in the profile, switches the screen into its progress
 * view and asks PUN2Controller to join; OnGameJoined then starts the gameplay scene.
 */
using System.Collections.Generic;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Экран присоединения к сетевой игре: список игр лобби (вход по имени) или вход в случайную игру
/// </summary>
public class UIMultiplayerJoinGameScreen : UIScreenTemplate
{
    #region INSPECTOR FIELDS

    [Space]
    public UIScreenDescriptionInpuKey back;

    [Tooltip("Контейнер списка игр")]
    public RectTransform gameList;

    [Tooltip("Шаблон строки списка игр (кнопка с надписью)")]
    public Button gameItemTemplate;

    [Tooltip("Ссылка на блок кнопок")]
    public GameObject buttonsGroup;

    [Tooltip("Надпись о подключении к игре")]
    public GameObject progress;

    #endregion

    private UIScreenInputAction backAction;
    /// <summary>
    /// Clones made from gameItemTemplate, kept so that each refill can take them out of navigation
    /// and destroy them.
    /// </summary>
    private readonly List<GameObject> gameItems = new List<GameObject>();

    #region METHODS

    public override void Init()
    {
        base.Init();

        backAction = new UIScreenInputAction(OnBackButton, InterfaceActionKey.Back);
        InitDescriptionKey(back);
        InitInputActions(backAction);
    }

    protected override void OnShow(UIScreenArgs args = null)
    {
        base.OnShow(args);

        // The screen always opens in its normal view, with no join in progress.
        SetProgress(false);
        PUN2Controller.Instance.onGameZoneListChange += FillGameList;
        // The event fires only on later changes, so the current list is shown right away.
        FillGameList(PUN2Controller.Instance.MultiplayerGameList);
    }

    protected override void OnHide(bool isHideView = true)
    {
        PUN2Controller.Instance.onGameZoneListChange -= FillGameList;
    }

    /// <summary>
    /// Вход в игру из списка по её имени
    /// </summary>
    public void JoinGame(string gameName)
    {
        // JoinGameByName takes no name, so the room name reaches the controller only through the
        // profile and must be set before the call.
        PlayerProfileController.Profile.gameName = gameName;
        SetProgress(true);
        PUN2Controller.Instance.JoinGameByName(OnGameJoined);
    }

    /// <summary>
    /// Кнопка "Случайная игра"
    /// </summary>
    public void OnJoinRandomGameButton()
    {
        SetProgress(true);
        PUN2Controller.Instance.JoinRandomGame(OnGameJoined);
    }

    public void OnBackButton()
    {
        UIScreenManager.Instance.Show(UIScreenName.MultiplayerStart);
    }

    private void FillGameList(RoomInfo[] games)
    {
        foreach (var item in gameItems)
        {
            navigation.RemoveButton(item);
            Destroy(item);
        }
        gameItems.Clear();

        foreach (var game in games)
        {
            // Each room gets a clone of the template in gameList, labelled with its name and
            // player count, e.g. "Arkham  2".
            var item = Instantiate(gameItemTemplate, gameList);
            item.name = game.Name;
            item.gameObject.SetActive(true);
            item.GetComponentInChildren<UIText>().text = game.Name + "  " + game.PlayerCount;
            // The name is copied to a local so that each listener captures its own room's name.
            string gameName = game.Name;
            item.onClick.AddListener(() => JoinGame(gameName));
            gameItems.Add(item.gameObject);
            navigation.AddButton(item.gameObject);
        }
    }

    private void OnGameJoined(bool joined)
    {
        // Only a successful join loads the gameplay scene, behind the loading screen.
        if (joined)
            LoadingScreen.ShowScreen(SceneLoader.LoadGamePlayScene);
    }

    private void SetProgress(bool inProgress)
    {
        // While a join is running, the Back key, the buttons and the list are all off and only the
        // progress label shows.
        backAction.isActive = !inProgress;
        buttonsGroup.SetActive(!inProgress);
        gameList.gameObject.SetActive(!inProgress);
        progress.SetActive(inProgress);
    }

    #endregion
}
