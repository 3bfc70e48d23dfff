/*
 * Plays the configured clips on a SoundManager audio source at this object's 2D position. By
 * default it loops from OnEnable, and OnDisable stops it.
 */
using Sounds;
using UnityEngine;

// Хелпер для провигрывания звуков в окружении
public class EnvironmentSoundPlayer: MonoBehaviour
{
    public bool loopSound = true;
    public bool playOnEnable = true;
    public AudioClip[] soundToPlay;

    [Range(0.0f, 1.0f)] public float soundVolume = 1.0f;
    Sounds.AudioSourceObject loopingSound;

    void OnEnable()
    {
        if (playOnEnable)
        {
           PlaySound();
        }
    }

    private void OnDisable()
    {
        if (loopingSound != null)
        {
            loopingSound.Stop();
        }
    }

    public void PlaySound()
    {
        if (soundToPlay == null)
            return;

        // Each call replaces the kept handle, so OnDisable stops only the most recent sound. The
        // Vector2 cast drops the z coordinate.
        loopingSound = SoundManager.Instance.GetAudioSource()
            .SetClip(soundToPlay)
            .SetType(Sounds.AudioType.SFX)
            .SetVolume(soundVolume)
            .SetPosition((Vector2)transform.position)
            .SetLoop(loopSound)
            .Play();
    }
}
