/*
 * Graphics options screen that edits Options.GraphicsSettingsController.currentSettings live. Each
 * toggle or switcher callback writes a field, applies it and flags the window as having unsaved
 * changes. When that flag is set, Exit opens a request dialog. Yes saves the settings with
 * SaveCurrentSetting, No rolls them back with RestoreAndAppendSaveSetting, and both then return to
 * the game options screen. Init builds the resolution list and binds Back to Exit and Addition to
 * ResetToDefault. ShowGraphicOption runs Init before showing the screen.
 */
using System.Collections.Generic;
using Localization;
using UnityEngine;


public class UIGraphicOptionWindow : UIScreenTemplate
{
    public UIScreenDescriptionInpuKey resetButtonDescription;

    public UIScreenDescriptionInpuKey applyButtonDescription;
    public UIScreenDescriptionInpuKey closeKeyDescription;
    private UIScreenInputAction applyButton;

    public RectTransform content;
    public RectTransform root;

    public UIToggle fullScreen;
    public UIToggle vsync;
    public UIHorizontalSwitcher screenResolution;

    /// <summary>
    /// Every change handler sets this to true, and only SaveSetting sets it back to false.
    /// </summary>
    private bool isNotSaveChanges = false;


    public void ShowGraphicOption()
    {
        Init();
        UIScreenManager.Instance.ShowBranchScreen(this, false);
    }

    public override void Init()
    {
        base.Init();

        InitResolutions();

        fullScreen.Init(ChangeFullScreen);
        vsync.Init(ChangeVSync);
        screenResolution.Init(SetResolution);
        this.InitDescriptionKey(resetButtonDescription, closeKeyDescription);
        this.InitInputActions(new UIScreenInputAction(Exit, InterfaceActionKey.Back),
                                new UIScreenInputAction(ResetToDefault, InterfaceActionKey.Addition));
    }

    protected override void OnShow(UIScreenArgs screenArgs = null)
    {
        ViewCurrentSetting();
    }

    protected override void OnHide(bool isHideView = true)
    {

    }

    public void Exit()
    {
        if (isNotSaveChanges)
        {
            UIRequestScreen.ShowRequest(false, new UIRequestArgs
            {
                message = LocalizationManager.GetText(215),
                OnNo = () =>
                {
                    // Declining discards the edits by restoring the saved settings before leaving.
                    Options.GraphicsSettingsController.RestoreAndAppendSaveSetting();
                    Close();
                },
                OnYes = () =>
                {
                    SaveSetting();
                    Close();
                }
            });
        }
        else
        {
            Close();
        }
    }

    private void Close()
    {
        UIScreenManager.Instance.Show(UIScreenName.GameOptions);
    }

    private void InitResolutions()
    {
        screenResolution.options = new List<StringIntPair>();

        char symbols = '×';
        string signResolution = symbols.ToString();

        for (int i = 0; i < Options.GraphicsSettingsController.resolutions.Length; i++)
        {
            var resolution = Options.GraphicsSettingsController.resolutions[i];
            string curRes = resolution.width.ToString() + signResolution + resolution.height.ToString();

            // Labels look like 1920×1080 and every id is -1. SetResolution uses the value it
            // receives as an index into resolutions, which are in the same order as these options.
            screenResolution.options.Add(new StringIntPair(-1, curRes));
        }

        screenResolution.SetCurrentOption(Options.GraphicsSettingsController.currentSettings.indexResolution);
    }

    private void ViewCurrentSetting()
    {
        // Full screen is read from Screen.fullScreen rather than from currentSettings, so the
        // toggle shows the real window state.
        fullScreen.Set(Screen.fullScreen);
        vsync.Set(Options.GraphicsSettingsController.currentSettings.isVSync);
    }

    public void ChangeVSync(bool isActive)
    {
        Options.GraphicsSettingsController.currentSettings.isVSync = isActive;
        vsync.Set(Options.GraphicsSettingsController.currentSettings.isVSync);
        Options.GraphicsSettingsController.AppendCurrentSetting();
        SetSaveChanges(false);
    }

    public void ChangeFullScreen(bool isActive)
    {
        Options.GraphicsSettingsController.currentSettings.isFullScreen = isActive;
        Options.GraphicsSettingsController.AppendCurrentSetting();
        fullScreen.Set(Options.GraphicsSettingsController.currentSettings.isFullScreen);
        SetSaveChanges(false);
    }

    public void SetResolution(int resolution)
    {
        // Picking the current index again does nothing and leaves the unsaved flag as it is.
        if (resolution == Options.GraphicsSettingsController.currentSettings.indexResolution)
        {
            return;
        }

        Options.GraphicsSettingsController.currentSettings.indexResolution = resolution;

        // Applies the chosen resolution together with the current full-screen flag; for example,
        // index 2 passes resolutions[2].
        Options.GraphicsSettingsController.SetScreenResolution(Options.GraphicsSettingsController.resolutions[resolution], Options.GraphicsSettingsController.currentSettings.isFullScreen);
        SetSaveChanges(false);
    }

    public void ResetToDefault()
    {
        Options.GraphicsSettingsController.ResetToDefaultSetting();
        // The list is rebuilt so the switcher shows the default indexResolution.
        InitResolutions();

        ViewCurrentSetting();
        // A reset still counts as an unsaved change until the player saves on exit.
        SetSaveChanges(false);
    }

    public void SaveSetting()
    {
        Options.GraphicsSettingsController.SaveCurrentSetting();
        SetSaveChanges(true);
    }

    private void SetSaveChanges(bool isSave)
    {
        // The flag is stored inverted, so passing true means everything is saved.
        isNotSaveChanges = !isSave;
    }
}
