using System;
using System.Collections.Generic;
using Sounds;
using UnityEngine;

/// <summary>
/// Plays the game's sounds and music. Sounds come from a pool of AudioSourceObjects (GetAudioSource), the music is
/// one looping sound of the Music channel that crossfades when it changes (StartMusic); a special music (battle,
/// death...) can take its place for a while (OverrideMusic / OverrideMusicReset). Volumes follow the sound settings
/// through the TypeMixerContainer on the same object. Kept across scenes; made on first use (from the prefab Resources/Sounds/SoundManager) if no scene holds one.
/// </summary>
[RequireComponent(typeof(TypeMixerContainer))]
public class SoundManager : MonoBehaviour
{
    [Serializable]
    public class SpecialMusic
    {
        public SpecialMusicType type;
        public AudioClip[] clips;
    }

    private const string prefabPath = "Sounds/SoundManager";

    private static SoundManager instance;

    public static SoundManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SoundManager>();
                if (instance == null)
                {
                    var prefab = Resources.Load<SoundManager>(prefabPath);
                    instance = prefab != null
                        ? Instantiate(prefab)
                        : new GameObject("SoundManager").AddComponent<SoundManager>();
                }
            }
            return instance;
        }
    }

    [Tooltip("Сколько живых монстров в комнате включают боевую музыку")]
    public int minMonstersConfig = 3;
    [Tooltip("Задержка включения и выключения боевой музыки, с")]
    public float battleMusicDelay = 2f;
    [Tooltip("Время смены музыки, с")]
    public float musicFadeTime = 1f;
    public List<SpecialMusic> specialMusic = new List<SpecialMusic>();

    private readonly List<AudioSourceObject> sources = new List<AudioSourceObject>();
    private AudioSourceObject music;
    private AudioClip musicClip;
    private AudioClip overrideClip;
    private bool isMusicMuted;

    /// <summary> Clip of the music playing now (null if none) </summary>
    public AudioClip CurrentMusic
    {
        get { return music != null && music.isPlaying ? music.Clip : null; }
    }

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary> A free sound of the pool, with the default settings, to set up and play </summary>
    public AudioSourceObject GetAudioSource()
    {
        AudioSourceObject free = null;
        sources.RemoveAll(s => s == null);
        foreach (var source in sources)
        {
            if (source.isFree)
            {
                free = source;
                break;
            }
        }

        if (free == null)
        {
            var go = new GameObject("Sound " + sources.Count);
            go.transform.SetParent(transform, false);
            free = go.AddComponent<AudioSourceObject>();
            sources.Add(free);
        }

        free.Reserve();
        return free;
    }

    /// <summary> The music to play (zone, room, menu); waits while a special music plays </summary>
    public void StartMusic(AudioClip clip)
    {
        musicClip = clip;
        isMusicMuted = false;
        if (overrideClip == null)
        {
            PlayMusic(clip);
        }
    }

    /// <summary> Plays a special music (battle, death...) instead of the current one until OverrideMusicReset </summary>
    public void OverrideMusic(AudioClip clip, SpecialMusicType type = SpecialMusicType.None)
    {
        if (clip == null)
        {
            return;
        }
        overrideClip = clip;
        isMusicMuted = false;
        PlayMusic(clip);
    }

    /// <summary> Back from the special music to the music started last </summary>
    public void OverrideMusicReset()
    {
        if (overrideClip == null)
        {
            return;
        }
        overrideClip = null;
        if (!isMusicMuted)
        {
            PlayMusic(musicClip);
        }
    }

    /// <summary> One of the clips of a special music, at random; null if it has none </summary>
    public AudioClip GetSpecialMusic(SpecialMusicType type)
    {
        foreach (var item in specialMusic)
        {
            if (item.type == type && item.clips != null && item.clips.Length > 0)
            {
                return item.clips[UnityEngine.Random.Range(0, item.clips.Length)];
            }
        }
        return null;
    }

    /// <summary> Fades out and stops every sound, the music too (silent until UnmuteMusic or a new music) </summary>
    public void ResetAllSounds(float fadeTime)
    {
        foreach (var source in sources)
        {
            if (source != null && source.isPlaying)
            {
                source.FadeOut(fadeTime);
            }
        }
        music = null;
        isMusicMuted = true;
    }

    /// <summary> Plays again the music silenced by ResetAllSounds </summary>
    public void UnmuteMusic()
    {
        if (!isMusicMuted)
        {
            return;
        }
        isMusicMuted = false;
        PlayMusic(overrideClip != null ? overrideClip : musicClip);
    }

    private void PlayMusic(AudioClip clip)
    {
        if (music != null && music.isPlaying && music.Clip == clip)
        {
            return;
        }
        if (music != null)
        {
            music.FadeOut(musicFadeTime);
            music = null;
        }
        if (clip == null)
        {
            return;
        }
        music = GetAudioSource()
            .SetClip(clip)
            .SetType(Sounds.AudioType.Music)
            .SetLoop(true)
            .Play(musicFadeTime);
    }
}
