using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps one loading screen instance that survives scene loads and is reused for every show.
/// </summary>
public static class LoadingScreen
{
    private static UILoadingScreen screenPrefab;
    private static UILoadingScreen screenInstance;
    private const string screenPrefabPath = "UI/LoadingScreen";
    /// <summary>
    /// Reports true before the first ShowScreen, when no instance exists yet.
    /// </summary>
    public static bool isShowLoadingScreen => screenInstance == null ? true : screenInstance.gameObject.activeSelf;

    static LoadingScreen()
    {
        // Loaded from Resources once, on first use of the class.
        screenPrefab = Resources.Load<UILoadingScreen>(screenPrefabPath);
    }

    /// <summary>
    /// Показать экран  - прячем фэйдом игровой экран, показываем экран загрузки
    /// </summary>
    /// <param name="fadeInCallback"></param>
    public static void ShowScreen(System.Action fadeInCallback)
    {
        if (screenInstance == null)
        {
            // Created on the first show only; later shows reactivate the same object.
            screenInstance = Object.Instantiate(screenPrefab);
            Object.DontDestroyOnLoad(screenInstance.gameObject);
        }


        screenInstance.gameObject.SetActive(true);
        screenInstance.OnScreenActivatedActions(fadeInCallback);
    }

    /// <summary>
    /// Закрывание экрана - появляется надпись Нажмите любую клавишу
    /// </summary>
    /// <param name="callback"></param>
    public static void WaitCloseScreen(System.Action callback)
    {
        // With no visible screen the callback runs at once, so callers need not check the state
        // first.
        if (screenInstance != null && screenInstance.gameObject.activeSelf)
        {
            screenInstance.WaitCloseScreen(callback);       
        }
        else
        {
            callback?.Invoke();
        }
    }

    /// <summary>
    /// Скрыть экран - показываем фэйдом игровой экран, прячем экран загрузки
    /// </summary>
    /// <param name="fadeOutCallback">колбэк-вызов после скрытия экрана</param>
    public static void HideScreen(System.Action fadeOutCallback)
    {
        if (screenInstance != null && screenInstance.gameObject.activeSelf)
        {
            screenInstance.Disabled(fadeOutCallback);
        } else
        {
            fadeOutCallback?.Invoke();
        }
    }
}
