using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the screens of a scene: one main screen at a time (Show) and, over it, branch screens such as dialogs
/// (ShowBranchScreen). UIMainMenuManager (menu) and GameplayUIManager (play) derive from it; the manager of the
/// loaded scene is <see cref="Instance"/>.
/// </summary>
public class UIScreenManager : MonoBehaviour
{
    [Serializable]
    public class ScreenItem
    {
        public UIScreenName name;
        public UIScreenTemplate screen;
    }

    public static UIScreenManager Instance { get; private set; }

    public List<ScreenItem> screens = new List<ScreenItem>();

    /// <summary> Name of the main screen shown now </summary>
    public UIScreenName currentScreenName { get; private set; }

    public UIScreenTemplate currentScreen { get; private set; }

    private readonly List<UIScreenTemplate> branchScreens = new List<UIScreenTemplate>();
    private bool isInitialized;

    protected virtual void Awake()
    {
        Instance = this;
    }

    /// <summary> Initialises every screen, then hides them all; once (a screen shown before the scene's Start stays) </summary>
    public virtual void Init()
    {
        if (isInitialized) return;
        Instance = this;
        isInitialized = true;

        foreach (var item in screens)
        {
            if (item.screen == null) continue;
            try
            {
                item.screen.Init();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        HideAll();
    }

    public UIScreenTemplate GetScreen(UIScreenName screenName)
    {
        foreach (var item in screens)
        {
            if (item.name == screenName)
            {
                return item.screen;
            }
        }
        return null;
    }

    /// <summary> Hides the current screen and the branch screens, then shows the named screen </summary>
    public virtual void Show(UIScreenName screenName, UIScreenArgs screenArgs = null)
    {
        var screen = GetScreen(screenName);
        if (screen == null)
        {
            Debug.LogError("UIScreenManager: no screen " + screenName);
            return;
        }

        if (!isInitialized)
        {
            Init();
        }

        HideBranchScreens();

        if (currentScreen != null && currentScreen != screen)
        {
            currentScreen.Hide();
        }
        else if (currentScreen == screen)
        {
            // shown again (e.g. back from a dialog): hide it first so that OnShow runs on a hidden screen
            screen.Hide(false);
        }

        currentScreen = screen;
        currentScreenName = screenName;
        screen.Show(screenArgs);
    }

    /// <summary> Shows a screen over the current one; the current one is hidden or only left visible </summary>
    public void ShowBranchScreen(UIScreenTemplate screen, bool isHideOldView, UIScreenArgs screenArgs = null)
    {
        if (screen == null) return;

        if (currentScreen != null && currentScreen != screen)
        {
            currentScreen.Hide(isHideOldView);
        }

        foreach (var branch in branchScreens)
        {
            if (branch != null && branch != screen)
            {
                branch.Hide(isHideOldView);
            }
        }

        branchScreens.Remove(screen);
        branchScreens.Add(screen);

        screen.Show(screenArgs);
    }

    /// <summary> Hides a branch screen; the caller shows the screen to go back to </summary>
    public void HideBranchScreen(UIScreenTemplate screen)
    {
        if (screen == null) return;

        branchScreens.Remove(screen);
        screen.Hide();
    }

    /// <summary> Hides every screen </summary>
    public void HideAll()
    {
        HideBranchScreens();

        foreach (var item in screens)
        {
            if (item.screen != null)
            {
                item.screen.Hide();
            }
        }

        currentScreen = null;
    }

    private void HideBranchScreens()
    {
        var branches = new List<UIScreenTemplate>(branchScreens);
        branchScreens.Clear();
        foreach (var branch in branches)
        {
            if (branch != null)
            {
                branch.Hide();
            }
        }
    }

    protected virtual void OnDestroy()
    {
        // the screens stop listening to the interface keys with their scene
        foreach (var item in screens)
        {
            if (item.screen != null)
            {
                item.screen.DisableInput();
            }
        }
        foreach (var branch in branchScreens)
        {
            if (branch != null)
            {
                branch.DisableInput();
            }
        }

        if (Instance == this)
        {
            Instance = null;
        }
    }
}
