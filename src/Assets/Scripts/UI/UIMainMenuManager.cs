/*
 * Sets up the main menu when the scene starts. It registers itself as the static instance and
 * initializes the game when flagged. Then it either plays the studio logos or goes straight to the
 * main menu. When the logos end, an assigned intro comic runs, and closing it shows the main menu.
 */
using Options;

public class UIMainMenuManager : UIScreenManager
{
    public static UIMainMenuManager Inst { get; private set; }

    [UnityEngine.Tooltip("Стартовая зона")]
    public ZoneConfigResource startZone;

    public bool showLogosInEditor;
    public Comics introComics;
    
    private void Start()
    {
        Inst = this;

        InControl.TouchManager.Instance.controlsEnabled = false; // For dirty InControl to work fine

        if (Game.isNeedInitializeGame)
        {
            GameInitializer.InitGame();
        }
        
        Init();
        HideAllElements();

        ((UIStudiosScreen)GetScreen(UIScreenName.Studios)).OnLogosShowingEnd += ShowIntroComicsOnLogosShowingEnd;

        // With this flag true, only Game.state picks the branch below.
        var isShowStudios = true;

        if (Game.state == GameState.Play || !isShowStudios) { //если уже был запущен стейт игры
            if (currentScreen == null) Show(UIScreenName.MainMenu); //то пропускаем показ логотипов
            GlobalInputManager.SetActiveCursor(CursorType.UI);
            ((UIStudiosScreen)GetScreen(UIScreenName.Studios)).vPlayer.Stop();
        }
        else //иначе показываем логотипы
        {
            GlobalInputManager.SetActiveCursor(CursorType.None);
            Show(UIScreenName.Studios);
            // Setting Play here means later starts of this scene skip the logos and open the main
            // menu directly.
            Game.state = GameState.Play;
        }

        GraphicsSettingsController.SetCurrentBrightness();
    }

    void ShowIntroComicsOnLogosShowingEnd()
    {
        if (introComics == null)
        {
            return;
        }

        ComicsController.Instance.OnClose += ShowMainMenuAfterIntroComics;

        ComicsController.Instance.RunComics(introComics);
    }

    void ShowMainMenuAfterIntroComics()
    {
        // The handler removes itself so that closing a later comic does not reopen the main menu.
        ComicsController.Instance.OnClose -= ShowMainMenuAfterIntroComics;

        Show(UIScreenName.MainMenu);
    }

    public void HideAllElements()
    {
    }
}
