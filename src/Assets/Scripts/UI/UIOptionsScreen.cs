/*
 * Shows the sound, brightness and language controls and sends their changes to
 * SoundSettingsController, GraphicsSettingsController and LocalizationManager. Init adds the
 * slider listeners only once and rebuilds the language list each time; OnShow copies the current
 * settings into the controls with isViewUpdating set, so the listeners ignore those writes.
 * ShowOptions remembers the screen to return to and opens this screen either by name, when it is
 * the manager's GameOptions screen, or as a branch screen; Close saves sound and graphics and
 * undoes the same choice.
 */
using System.Collections.Generic;
using Localization;
using Options;
using UnityEngine;
using UnityEngine.UI;

namespace LowDefBattle
{
    /// <summary>
    /// Options screen (UIScreenName.GameOptions), from the main menu or the pause: sound volumes and brightness
    /// change at once and are saved when the screen closes; the language changes at once (LocalizationManager saves
    /// it); the graphics and key bindings windows open from it.
    /// </summary>
    public class UIOptionsScreen : UIScreenTemplate
    {
        public RectTransform content;
        public RectTransform root;

        public Slider volume;
        public Slider music;
        public Slider sfx;
        public Slider environment;
        public Slider brightness;
        public UIHorizontalSwitcher language;

        public UIGraphicOptionWindow graphicOptions;
        public UIInputOptionWindow inputOptions;

        public UIScreenDescriptionInpuKey closeDescription;

        /// <summary>
        /// Stays MainMenu when the options open with no current screen.
        /// </summary>
        private UIScreenName returnScreen = UIScreenName.MainMenu;
        /// <summary>
        /// Init can run on each ShowOptions; this flag keeps listeners from being added twice.
        /// </summary>
        private bool isListening;
        /// <summary>
        /// Setting slider.value raises onValueChanged, so without this flag each refresh of the
        /// view would write the shown values back and call AppendCurrentSetting.
        /// </summary>
        private bool isViewUpdating;

        public override void Init()
        {
            base.Init();
            InitInputActions(new UIScreenInputAction(Close, InterfaceActionKey.Back));
            InitDescriptionKey(closeDescription);

            if (!isListening)
            {
                isListening = true;
                Listen(volume, v => SoundSettingsController.currentSetting.volume = v);
                Listen(music, v => SoundSettingsController.currentSetting.music = v);
                Listen(sfx, v => SoundSettingsController.currentSetting.sfx = v);
                Listen(environment, v => SoundSettingsController.currentSetting.environment = v);
                if (brightness != null)
                {
                    brightness.onValueChanged.AddListener(ChangeBrightness);
                }
            }

            // The language list is rebuilt on every Init from the text database.
            if (language != null)
            {
                InitLanguages();
            }
        }

        /// <summary> Opens the options over the current screen (pause); closing them goes back to it </summary>
        public void ShowOptions()
        {
            var manager = UIScreenManager.Instance;
            // With no current screen, the returnScreen kept from before is used.
            if (manager.currentScreen != null)
            {
                returnScreen = manager.currentScreenName;
            }

            // When this is the manager's own GameOptions screen it is shown by name; any other
            // instance opens as a branch over the current screen, and Init runs first since the
            // manager does not init it.
            if (manager.GetScreen(UIScreenName.GameOptions) == this)
            {
                manager.Show(UIScreenName.GameOptions);
            }
            else
            {
                Init();
                manager.ShowBranchScreen(this, true);
            }
        }

        protected override void OnShow(UIScreenArgs screenArgs = null)
        {
            GlobalInputManager.SetActiveCursor(CursorType.UI);
            ViewCurrentSetting();
        }

        public void ShowGraphicOptions()
        {
            graphicOptions.ShowGraphicOption();
        }

        public void ShowInputOptions()
        {
            inputOptions.ShowInputOptions();
        }

        /// <summary> Saves the settings and goes back to the screen the options were opened from </summary>
        public void Close()
        {
            // Slider changes were applied at once but are saved only here.
            SoundSettingsController.SaveCurrentSetting();
            GraphicsSettingsController.SaveCurrentSetting();

            var manager = UIScreenManager.Instance;
            // Mirrors ShowOptions: a branch instance is hidden before the return screen is shown.
            if (manager.GetScreen(UIScreenName.GameOptions) != this)
            {
                manager.HideBranchScreen(this);
            }
            manager.Show(returnScreen);
        }

        private void ViewCurrentSetting()
        {
            isViewUpdating = true;

            var sound = SoundSettingsController.currentSetting;
            if (sound != null)
            {
                SetSlider(volume, sound.volume);
                SetSlider(music, sound.music);
                SetSlider(sfx, sound.sfx);
                SetSlider(environment, sound.environment);
            }

            var graphics = GraphicsSettingsController.currentSettings;
            if (graphics != null)
            {
                SetSlider(brightness, graphics.brightness);
            }

            if (language != null)
            {
                // FindIndex gives -1 when the current language is not in the list;
                // SetCurrentOption clamps that to 0, so the first language is shown.
                language.SetCurrentOption(language.options.FindIndex(option => option.value == (int)LocalizationManager.currentLanguage));
            }

            isViewUpdating = false;
        }

        // the languages of the text database
        private void InitLanguages()
        {
            // A new list each time, so repeated Init calls do not add the languages again.
            language.options = new List<StringIntPair>();
            foreach (var texts in Resources.Load<LocalizationDatabaseBase>("Localization/LocalizationDatabaseBase").texts)
            {
                // The value keeps the language as its int, the text its enum name; the change
                // callback turns the value back into a GameLanguage.
                language.options.Add(new StringIntPair((int)texts.language, texts.language.ToString()));
            }
            language.Init(index => LocalizationManager.ChangeLanguage((GameLanguage)language.options[index].value));
        }

        private void Listen(Slider slider, System.Action<float> setValue)
        {
            if (slider == null)
            {
                return;
            }
            slider.onValueChanged.AddListener(value =>
            {
                // Values set by ViewCurrentSetting, or with no sound settings loaded, are ignored;
                // otherwise the field is written and AppendCurrentSetting is called once per
                // change.
                if (isViewUpdating || SoundSettingsController.currentSetting == null) return;
                setValue(value);
                SoundSettingsController.AppendCurrentSetting();
            });
        }

        private void ChangeBrightness(float value)
        {
            // Like the sound sliders: the view's own writes are ignored, and brightness is applied
            // now but saved on Close.
            if (isViewUpdating || GraphicsSettingsController.currentSettings == null) return;
            GraphicsSettingsController.currentSettings.brightness = value;
            GraphicsSettingsController.SetCurrentBrightness();
        }

        private static void SetSlider(Slider slider, float value)
        {
            if (slider != null)
            {
                slider.value = value;
            }
        }
    }
}
