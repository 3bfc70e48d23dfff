using System;

namespace Sounds
{
    /// <summary> Channel of a sound: its volume follows the matching sound setting (TypeMixerContainer) </summary>
    [Serializable]
    public enum AudioType
    {
        SFX,
        UI,
        Music,
        Environment
    }

    /// <summary> A sound played once or looping until stopped </summary>
    [Serializable]
    public enum PlaybackType
    {
        Single,
        Loop
    }

    /// <summary> Sounds of a unit (UnitSFX), played by its states </summary>
    [Serializable]
    public enum SoundClipType
    {
        None,
        Idle,
        Steps,
        Chase,
        Attack,
        Hit,
        Special,
        Die
    }

    /// <summary> Sounds of the interface (UISoundsManager) </summary>
    [Serializable]
    public enum UISoundClipType
    {
        None,
        Open,
        Check,
        UIScreen
    }
}
