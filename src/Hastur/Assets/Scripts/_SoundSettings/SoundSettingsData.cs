/*
 * Holds four volume levels as serializable floats, with defaults of 0.5 for overall volume and 1
 * for music, effects and environment.
 */
using System;
using UnityEngine;

namespace Options
{
    [Serializable]
    public class SoundSettingsData
    {
        public float volume;
        public float music;
        public float sfx;
        public float environment;


        public static SoundSettingsData GetDefaultSetting()
        {
            return new SoundSettingsData() { volume = 0.5f, music = 1f, sfx = 1f, environment = 1f };
        }

        public override string ToString()
        {
            return "Volume : " + volume + "\n Music : " + music + "\n SFX : " + sfx + "\n Environment : " + environment;
        }

        /// <summary>
        /// Returns a new object with the same four values, so the controller's working copy and the
        /// stored one stay separate.
        /// </summary>
        public SoundSettingsData Clone()
        {
            return new SoundSettingsData() { volume = this.volume, music = this.music, sfx = this.sfx, environment = this.environment };
        }
    }
}
