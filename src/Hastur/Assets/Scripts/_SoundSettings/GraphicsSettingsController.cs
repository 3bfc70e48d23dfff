/*
 * Keeps a working copy of the graphics settings, applies it to the screen, quality and render
 * settings, and writes it into the global settings on save. Initialize runs once, takes the
 * resolution list and loads the saved copy; the options code then edits currentSettings, calls
 * AppendCurrentSetting to preview, and SaveCurrentSetting or RestoreAndAppendSaveSetting to keep
 * or drop the edits.
 */
using UnityEngine;

namespace Options
{
    public static class GraphicsSettingsController
    {
        public static GraphicSettingsData currentSettings { get; private set; }
        public static Resolution[] resolutions { get; private set; }
        private static bool isInit = false;

        public static void Initialize()
        {
            if (isInit)
                return;
            else
                isInit = true;

            resolutions = GraphicSettingsData.getResolutions;

            Application.targetFrameRate = 60;

            RestoreAndAppendSaveSetting();

        }

        /// <summary>
        /// Use it to restore saved setting when you load the game, and for cancel button.
        /// </summary>
        public static void RestoreAndAppendSaveSetting()
        {
            LoadSetting();
            AppendCurrentSetting();
        }

        /// <summary>
        /// Use it for reset data button.
        /// </summary>
        public static void ResetToDefaultSetting()
        {
            currentSettings = GraphicSettingsData.GetDefaultSetting();
            AppendCurrentSetting();
        }

        /// <summary>
        /// Use it for more dynamic graphic setting changes, like resulution, fullscrean, brightpass. Do not use it for save data.
        /// </summary>
        public static void AppendCurrentSetting()
        {
            if (currentSettings == null)
                return;

            Screen.fullScreen = currentSettings.isFullScreen;
            // A vSyncCount of 1 waits for every vertical blank; 0 turns vsync off.
            QualitySettings.vSyncCount = currentSettings.isVSync ? 1 : 0;

            SetCurrentBrightness();

            if (resolutions == null || resolutions.Length < 1)
                return;

            // A saved index past the end of the list uses the last, widest entry instead.
            if (currentSettings.indexResolution < resolutions.Length)
                SetScreenResolution(resolutions[currentSettings.indexResolution], currentSettings.isFullScreen);
            else
                SetScreenResolution(resolutions[resolutions.Length - 1], currentSettings.isFullScreen);
        }

        public static void SetCurrentBrightness()
        {
            if (currentSettings == null)
                return;

            // Color multiplication scales all four channels, so brightness 0.5 gives (0.5, 0.5,
            // 0.5, 0.5).
            RenderSettings.ambientSkyColor = Color.white * currentSettings.brightness;
        }

        public static void SetScreenResolution(Resolution resolution, bool isFullScreen)
        {
            Screen.SetResolution(resolution.width, resolution.height, isFullScreen);
        }

        private static void LoadSetting()
        {
            // The JSON round trip gives a separate copy, so edits to currentSettings leave the
            // stored settings untouched until saved.
            currentSettings = JsonUtility.FromJson<GraphicSettingsData>(JsonUtility.ToJson(GlobalSettingsController.settings.graphicSettingsData));
        }

        public static void SaveCurrentSetting()
        {
            if (currentSettings == null)
                return;

            GlobalSettingsController.settings.graphicSettingsData = currentSettings;

            SaveSystem.SaveGlobalSettings(GlobalSettingsController.settings);
            // Reloads a fresh copy after saving; without it, later edits would change the object
            // now held in the global settings.
            LoadSetting();
        }
    }
}
