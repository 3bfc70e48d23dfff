using System;

namespace Options
{
    public static class SoundSettingsController
    {
        public static SoundSettingsData currentSetting { get; private set; }

        public static event Action<SoundSettingsData> OnChangeSoundSetting;

        private static bool isInit = false;


        /// <summary>
        /// Only the first call loads and applies. Later calls return at once.
        /// </summary>
        public static void Initialize()
        {
            if (isInit)
                return;
            else
                isInit = true;


            RestoreAndAppendSaveSetting();
        }

        /// <summary>
        /// Use it to restore saved setting when you load the game.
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
            currentSetting = SoundSettingsData.GetDefaultSetting();
            AppendCurrentSetting();
        }

        /// <summary>
        /// Use it for more dynamic graphic setting changes. Do not use it for save data.
        /// </summary>
        public static void AppendCurrentSetting()
        {
            // Without subscribers nothing is applied, so listeners added later receive the values
            // only on the next call.
            if ((currentSetting == null) || (OnChangeSoundSetting == null))
                return;

            OnChangeSoundSetting(currentSetting);
        }

        private static void LoadSetting()
        {
            // Works on a clone so edits stay unsaved until SaveCurrentSetting, which stores
            // another clone.
            currentSetting = GlobalSettingsController.settings.soundSettingsdata.Clone();
        }

        public static void SaveCurrentSetting()
        {
            if (currentSetting == null)
                return;

            GlobalSettingsController.settings.soundSettingsdata = currentSetting.Clone();

            SaveSystem.SaveGlobalSettings(GlobalSettingsController.settings);
        }
    }
}
