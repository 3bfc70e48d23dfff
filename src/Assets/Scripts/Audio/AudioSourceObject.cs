using UnityEngine;

namespace Sounds
{
    /// <summary>
    /// A sound of the SoundManager's pool, set up and played in a chain:
    /// <c>SoundManager.Instance.GetAudioSource().SetClip(clip).SetType(AudioType.SFX).SetPosition(p).Play()</c>.
    /// Its AudioSource's volume is its own volume times its channel's volume (TypeMixerContainer) times its fade,
    /// updated every frame, so it follows the sound settings while it plays; a silent channel mutes it.
    /// Free again for the pool once it stopped.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class AudioSourceObject : MonoBehaviour
    {
        private AudioSource source;
        private AudioType type = AudioType.SFX;
        private float volume = 1f;

        private float fade = 1f;
        private float fadeTarget = 1f;
        private float fadeSpeed;
        private bool stopAfterFade;
        private float inOutFadeOutTime = -1f;
        private bool reserved;

        private AudioSource Source
        {
            get
            {
                if (source == null)
                {
                    source = GetComponent<AudioSource>();
                }
                return source;
            }
        }

        public AudioClip Clip
        {
            get { return Source.clip; }
        }

        public bool isPlaying
        {
            get { return Source.isPlaying; }
        }

        /// <summary> Neither playing nor just handed out by the pool </summary>
        public bool isFree
        {
            get { return !reserved && !Source.isPlaying; }
        }

        /// <summary> Handed out by the pool: back to the default settings </summary>
        public void Reserve()
        {
            reserved = true;
            type = AudioType.SFX;
            volume = 1f;
            fade = fadeTarget = 1f;
            fadeSpeed = 0f;
            stopAfterFade = false;
            inOutFadeOutTime = -1f;
            Source.Stop();
            Source.clip = null;
            Source.loop = false;
            Source.pitch = 1f;
        }

        public AudioSourceObject SetClip(AudioClip clip)
        {
            Source.clip = clip;
            return this;
        }

        /// <summary> One of the clips, at random </summary>
        public AudioSourceObject SetClip(AudioClip[] clips)
        {
            Source.clip = clips == null || clips.Length == 0 ? null : clips[Random.Range(0, clips.Length)];
            return this;
        }

        public AudioSourceObject SetType(AudioType type)
        {
            this.type = type;
            ApplyVolume();
            return this;
        }

        public AudioSourceObject SetVolume(float volume)
        {
            this.volume = Mathf.Clamp01(volume);
            ApplyVolume();
            return this;
        }

        public AudioSourceObject SetPosition(Vector3 position)
        {
            transform.position = position;
            return this;
        }

        public AudioSourceObject SetLoop(bool loop)
        {
            Source.loop = loop;
            return this;
        }

        /// <summary> Plays the clip (fading in over fadeInTime, real time); nothing happens without a clip </summary>
        public AudioSourceObject Play(float fadeInTime = 0f)
        {
            reserved = false;
            if (Source.clip == null)
            {
                return this;
            }
            inOutFadeOutTime = -1f;
            stopAfterFade = false;
            if (fadeInTime > 0f)
            {
                fade = 0f;
                FadeTo(1f, fadeInTime);
            }
            else
            {
                fade = fadeTarget = 1f;
                fadeSpeed = 0f;
            }
            ApplyVolume();
            Source.Play();
            return this;
        }

        /// <summary> Plays the clip looped, fading in over timeIn, then out over timeOut, then stops </summary>
        public AudioSourceObject PlayInOut(float timeIn, float timeOut)
        {
            Play(timeIn);
            if (!Source.isPlaying)
            {
                return this;
            }
            Source.loop = true;
            inOutFadeOutTime = Mathf.Max(0f, timeOut);
            if (timeIn <= 0f)
            {
                StartInOutFadeOut();
            }
            return this;
        }

        public void Stop()
        {
            reserved = false;
            stopAfterFade = false;
            inOutFadeOutTime = -1f;
            fadeSpeed = 0f;
            fadeTarget = fade;
            Source.Stop();
        }

        /// <summary> Fades out over time (real time), then stops </summary>
        public void FadeOut(float time)
        {
            if (!Source.isPlaying)
            {
                return;
            }
            inOutFadeOutTime = -1f;
            if (time <= 0f)
            {
                Stop();
                return;
            }
            stopAfterFade = true;
            FadeTo(0f, time);
        }

        private void FadeTo(float target, float time)
        {
            fadeTarget = target;
            fadeSpeed = time > 0f ? Mathf.Abs(target - fade) / time : float.MaxValue;
        }

        private void StartInOutFadeOut()
        {
            float time = inOutFadeOutTime;
            inOutFadeOutTime = -1f;
            FadeOut(time);
        }

        private void ApplyVolume()
        {
            var mixer = TypeMixerContainer.Instance;
            float channel = mixer != null ? mixer.GetVolume(type) : TypeMixerContainer.GetSettingVolume(type);
            Source.volume = volume * fade * channel;
            Source.mute = channel <= 0f;
        }

        private void Update()
        {
            if (Source.isPlaying && fade != fadeTarget)
            {
                fade = Mathf.MoveTowards(fade, fadeTarget, fadeSpeed * Time.unscaledDeltaTime);
                if (fade == fadeTarget)
                {
                    if (stopAfterFade)
                    {
                        Stop();
                    }
                    else if (inOutFadeOutTime >= 0f)
                    {
                        StartInOutFadeOut();
                    }
                }
            }
            ApplyVolume();
        }

        private void LateUpdate()
        {
            // handed out but never played: back to the pool
            if (reserved && !Source.isPlaying)
            {
                reserved = false;
            }
        }
    }
}
