using System;
using Sounds;
using UnityEngine;

namespace AudioPackage
{
    /// <summary> Clips of one kind of a unit's sound (UnitSFX): one of them is picked at random each time </summary>
    [Serializable]
    public class UnitSoundClip
    {
        public SoundClipType type;
        public AudioClip[] clips;
        public PlaybackType playback = PlaybackType.Single;
        public AudioType audioType = AudioType.SFX;
        [Range(0f, 1f)] public float volume = 1f;
    }
}
