using Options;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Sounds
{
    /// <summary>
    /// The mix of the sound channels: the volume of an AudioType is the master volume times its channel's volume from
    /// the sound settings (music, sfx - interface sounds too -, environment), times the fade of the whole mix.
    /// FadeOutVolume fades everything out before a scene is left; the mix comes back when the next scene is loaded.
    /// Lives on the SoundManager's object.
    /// </summary>
    public class TypeMixerContainer : MonoBehaviour
    {
        /// <summary>
        /// Filled lazily from the SoundManager's object, so Instance works even before this
        /// component's Awake has run.
        /// </summary>
        private static TypeMixerContainer instance;

        public static TypeMixerContainer Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = SoundManager.Instance.GetComponent<TypeMixerContainer>();
                }
                return instance;
            }
        }

        [Tooltip("Время возвращения громкости после загрузки сцены, с")]
        [SerializeField] private float fadeInTime = 0.5f;

        private float fade = 1f;
        private float fadeTarget = 1f;
        private float fadeSpeed;

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
        }

        private void OnEnable()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void OnDisable()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary> Volume of a channel with the settings and the fade applied </summary>
        public float GetVolume(AudioType type)
        {
            // The fade scales every channel alike: at fade 0 all channels are silent whatever the
            // settings say.
            return GetSettingVolume(type) * fade;
        }

        /// <summary> Volume of a channel as the sound settings give it </summary>
        public static float GetSettingVolume(AudioType type)
        {
            var setting = SoundSettingsController.currentSetting;
            // Before any sound settings are loaded, the default setting is used, so this never
            // returns a value based on null.
            if (setting == null)
            {
                setting = SoundSettingsData.GetDefaultSetting();
            }

            float channel;
            switch (type)
            {
                case AudioType.Music: channel = setting.music; break;
                case AudioType.Environment: channel = setting.environment; break;
                // Every type other than Music and Environment, interface sounds included, follows
                // the sfx channel.
                default: channel = setting.sfx; break;
            }
            // Both factors are clamped to 0..1, e.g. master 0.8 and music 0.5 give 0.4.
            return Mathf.Clamp01(setting.volume) * Mathf.Clamp01(channel);
        }

        /// <summary> Fades the whole mix out over time (real time) </summary>
        public void FadeOutVolume(float time = 0.45f)
        {
            FadeTo(0f, time);
        }

        public void FadeInVolume(float time)
        {
            FadeTo(1f, time);
        }

        private void FadeTo(float target, float time)
        {
            fadeTarget = target;
            // A zero or negative time jumps straight to the target, which also avoids dividing by
            // zero.
            if (time <= 0f)
            {
                fade = target;
                fadeSpeed = 0f;
                return;
            }
            // The speed is taken from the current fade, so the move lasts `time` seconds from
            // wherever it is; e.g. 0.5 to 1 over 0.5 s gives 1 per second.
            fadeSpeed = Mathf.Abs(target - fade) / time;
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Every scene load brings the mix back to full, whatever faded it out.
            FadeInVolume(fadeInTime);
        }

        private void Update()
        {
            if (fade != fadeTarget)
            {
                // Unscaled time keeps the fade running while timeScale is 0.
                fade = Mathf.MoveTowards(fade, fadeTarget, fadeSpeed * Time.unscaledDeltaTime);
            }
        }
    }
}
