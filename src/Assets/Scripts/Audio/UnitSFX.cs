using System.Collections.Generic;
using AudioPackage;
using Sounds;
using UnityEngine;

/// <summary>
/// Sounds of a unit (player, enemy, pet) or of an object (trap, bullet), played at its position: its own clips per
/// SoundClipType (set in the inspector) or clips its callers give. Steps sound after the floor under the unit
/// (FootstepSettings, with the floor type its FloorSurfaceDetector reports, else the floor of the player's room or
/// corridor) when there are steps for that floor.
/// Looping sounds are returned to be stopped with StopLoopingSound; they all stop when the unit is disabled.
/// </summary>
public class UnitSFX : MonoBehaviour
{
    [SerializeField] private List<UnitSoundClip> sounds = new List<UnitSoundClip>();
    [Tooltip("Звуки шагов по типам пола")]
    [SerializeField] private FootstepSettings footstepSettings;
    [Tooltip("Определитель пола под юнитом (ищется в дочерних объектах, если не задан)")]
    [SerializeField] private FloorSurfaceDetector floorDetector;
    [Range(0f, 1f)]
    [SerializeField] private float volume = 1f;

    private readonly List<AudioSourceObject> loopingSounds = new List<AudioSourceObject>();
    private FloorType floorType = FloorType.None;

    private void Awake()
    {
        if (floorDetector == null)
        {
            floorDetector = GetComponentInChildren<FloorSurfaceDetector>();
        }
    }

    private void OnEnable()
    {
        if (floorDetector != null)
        {
            floorDetector.onSurfaceChange -= OnSurfaceChange;
            floorDetector.onSurfaceChange += OnSurfaceChange;
        }
    }

    private void OnDisable()
    {
        if (floorDetector != null)
        {
            floorDetector.onSurfaceChange -= OnSurfaceChange;
        }
        foreach (var sound in loopingSounds)
        {
            if (sound != null)
            {
                sound.Stop();
            }
        }
        loopingSounds.Clear();
    }

    private void OnSurfaceChange(FloorType type)
    {
        floorType = type;
    }

    /// <summary> One of the unit's own clips of that type; null if it has none </summary>
    public AudioSourceObject PlaySound(SoundClipType type)
    {
        if (type == SoundClipType.Steps)
        {
            var steps = GetFloorSteps();
            if (steps != null)
            {
                return Play(steps, PlaybackType.Single, Sounds.AudioType.SFX, 1f);
            }
        }

        foreach (var sound in sounds)
        {
            if (sound.type == type && sound.clips != null && sound.clips.Length > 0)
            {
                return Play(sound.clips, sound.playback, sound.audioType, sound.volume);
            }
        }
        return null;
    }

    public AudioSourceObject PlaySound(AudioClip clip, PlaybackType playback = PlaybackType.Single, Sounds.AudioType audioType = Sounds.AudioType.SFX)
    {
        if (clip == null)
        {
            return null;
        }
        return Play(new[] { clip }, playback, audioType, 1f);
    }

    /// <summary> One of the clips, at random </summary>
    public AudioSourceObject PlaySound(AudioClip[] clips, PlaybackType playback = PlaybackType.Single, Sounds.AudioType audioType = Sounds.AudioType.SFX)
    {
        return Play(clips, playback, audioType, 1f);
    }

    public void StopLoopingSound(AudioSourceObject sound)
    {
        if (sound == null)
        {
            return;
        }
        loopingSounds.Remove(sound);
        sound.Stop();
    }

    private AudioClip[] GetFloorSteps()
    {
        var type = floorType != FloorType.None ? floorType : LocationFloorType();
        if (footstepSettings == null || footstepSettings.characterFootsteps == null || type == FloorType.None)
        {
            return null;
        }
        foreach (var steps in footstepSettings.characterFootsteps)
        {
            if (steps.floorType == type && steps.stepsSounds != null && steps.stepsSounds.Length > 0)
            {
                return steps.stepsSounds;
            }
        }
        return null;
    }

    // no floor object under the unit: the floor of the room or corridor the player is in
    private static FloorType LocationFloorType()
    {
        var location = ZoneManager.Instance != null ? ZoneManager.Instance.actualLocation : null;
        return location != null ? location.FloorType : FloorType.None;
    }

    private AudioSourceObject Play(AudioClip[] clips, PlaybackType playback, Sounds.AudioType audioType, float clipVolume)
    {
        bool loop = playback == PlaybackType.Loop;
        // a loop is stopped with the unit: none for a disabled one
        if (clips == null || clips.Length == 0 || (loop && !isActiveAndEnabled))
        {
            return null;
        }

        var sound = SoundManager.Instance.GetAudioSource()
            .SetClip(clips)
            .SetType(audioType)
            .SetVolume(volume * clipVolume)
            .SetPosition(transform.position)
            .SetLoop(loop)
            .Play();

        if (!sound.isPlaying)
        {
            return null;
        }
        if (loop)
        {
            loopingSounds.Add(sound);
        }
        return sound;
    }
}
