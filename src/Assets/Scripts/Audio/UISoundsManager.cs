/*
 * Plays UI sound effects. Awake maps each UISoundClipType to a clip array set in the inspector.
 * PlayUISound uses a caller-supplied clip or a random clip from the mapped array, then plays it on
 * a SoundManager audio source at the main camera's position.
 */
using System.Collections.Generic;
using UnityEngine;
using Sounds;

public class UISoundsManager : MonoBehaviour
{
    public AudioClip[] openSounds;
    public AudioClip[] checkSounds;
    public AudioClip[] openUIScreen;

    private static UISoundsManager instance;

    private Dictionary<UISoundClipType, AudioClip[]> clipTypes;

    public static UISoundsManager Instance
    {
        get
        {
            if (null == instance)
            {
                // The first found component is cached, so later calls skip the scene search.
                instance = GameObject.FindObjectOfType<UISoundsManager>();
                if (null == instance)
                {
                    return null;
                }
            }
            return instance;
        }
    }

    void Awake()
    {
        clipTypes = new Dictionary<UISoundClipType, AudioClip[]>();

        clipTypes.Add(UISoundClipType.Open, openSounds);
        clipTypes.Add(UISoundClipType.Check, checkSounds);
        clipTypes.Add(UISoundClipType.UIScreen, openUIScreen);
    }

    public void PlayUISound(UISoundClipType clipType, AudioClip specificSound = null)
    {
        AudioClip clip = null;

        if (specificSound != null)
        {
            clip = specificSound;
        }
        else if (clipType != UISoundClipType.None)
        {
            // None is never a key, so it is excluded before this lookup.
            var list = clipTypes[clipType];
            // Integer Random.Range excludes its maximum, so a three-clip array yields index 0, 1
            // or 2.
            clip = list[Random.Range(0, list.Length)];
        }

        // Reached when the type is None with no specific clip, or when the chosen array entry is
        // unassigned.
        if (clip == null)
        {
            return;
        }

        SoundManager.Instance.GetAudioSource()
            .SetClip(clip)
            .SetType(Sounds.AudioType.UI)
            .SetVolume(1f)
            .SetPosition((Vector2)Camera.main.transform.position)
            .Play();
    }
}
