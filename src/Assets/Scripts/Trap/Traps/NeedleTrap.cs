/*
 * Plays its sound set through UnitSFX, when both are present, before the base trap animation.
 */
using Sounds;
using UnityEngine;

public class NeedleTrap : Trap
{
    [Tooltip("Звуки")]
    [SerializeField] private AudioClip[] sounds;

    private UnitSFX sfx;

    private void Awake() {
        sfx = GetComponent<UnitSFX>();
    }

    protected override void PlayAnimation()
    {
        if (sounds != null && sfx != null)
            sfx.PlaySound(sounds, Sounds.PlaybackType.Single, Sounds.AudioType.SFX);

        base.PlayAnimation();
    }
}
