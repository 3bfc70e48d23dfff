/*
 * Drives a zone exit portal through closed, opening and open states. Its start-up behaviour on
 * enable follows exitType: it hides itself, opens at once, or stays visible. Open shows the object
 * and starts the Activate animation, and an animation event later calls OnOpenComplete to finish
 * opening and light it. Once open, a Player collider entering the trigger in Game load mode locks
 * input and plays an exit animation on the player. That animation hides the player's renderer and
 * then fades to black and reports the completed zone.
 */
using System;
using Sounds;
using UnityEngine;

/// <summary>
/// NonVisibleOnEnd is 0, so it is the value of a field that was never set.
/// </summary>
public enum ExitType { NonVisibleOnStart = 1, ActivateOnStart = 2, NonVisibleOnEnd = 0 }

public class PortalExit : ExitFromZone
{
    public AudioClip[] stairsSounds;

    public ExitType exitType;  
    
    public TeleportAnimationHelper levelExitAnim;
    public NextZoneType nextZoneType;
    public AudioClip sound;
    public GameObject light;
    public ZoneConfigResource zoneOut;

    [SerializeField]
    private Animator animator = null;

    private UnitSFX fxUnitSfx;

    private TeleportAnimationHelper levelExitAnimInstance;
    private bool isOpening;
    private bool isOpen;
    private bool isActivating;
                 
    private void Awake()
    {
        fxUnitSfx = GetComponent<UnitSFX>();
    }

    private void OnEnable()
    {
        // Open sets isActivating around SetActive(true), so this early return keeps start-up logic
        // such as NonVisibleOnStart's self-hide from undoing the Open.
        if (isActivating)
        {
            return;
        }

        // When re-enabled mid-opening, the portal jumps straight to open and its animator goes to
        // the loop state, since the animation event that would finish opening may not arrive.
        if (isOpen || isOpening)
        {
            if (isOpening)
            {
                isOpening = false;
                isOpen = true;
            }

            if (animator != null)
            {
                animator.SetTrigger("SetToLoop");
            }

            return;
        }

        if (exitType == ExitType.NonVisibleOnStart)
        {
            gameObject.SetActive(false);
        }
        else if (exitType == ExitType.ActivateOnStart)
        {
            Open();
        }
        else if (exitType == ExitType.NonVisibleOnEnd)
        {
            if (!isOpening && !isOpen)
            {
                gameObject.SetActive(true);
            }
        }
        else
        {
            Debug.LogError("Unknown ExitType");
        }    
    }

    /// <summary>
    /// Repeated calls do nothing once opening has begun.
    /// </summary>
    public override void Open()
    {
        if (isOpening || isOpen)
        {
            return;
        }

        isActivating = true;
        gameObject.SetActive(true);
        isActivating = false;

        if (animator != null)
        {
            animator.SetTrigger("Activate");
        }

        isOpening = true;
    }

    // must be called from end edge of roll animation as event
    private void OnOpenComplete() {
        isOpening = false;
        isOpen = true;

        if(light != null) {
            light.SetActive(true);
        }
    }

    /// <summary>
    /// Only a non-trigger Player collider counts, and only after the portal is fully open and when
    /// the scene is in Game load mode.
    /// </summary>
    private void OnTriggerEnter(Collider c)
    {
        if (!c.CompareTag("Player") || c.isTrigger || !isOpen
            || ZoneManager.sceneLoadMode != GameplaySceneLoadMode.Game)
        {
            return;
        }

        if(stairsSounds.Length > 0) {
            // Int Random.Range excludes its upper bound, so any index from 0 to Length-1 can be
            // picked.
            fxUnitSfx.PlaySound(
                stairsSounds[UnityEngine.Random.Range(0, stairsSounds.Length)],
                PlaybackType.Single, Sounds.AudioType.SFX);
        }   

        GamePlayStateManager.Inst.DisableInput();

        // Parented to the player so the animation follows the player while it plays.
        levelExitAnimInstance = Instantiate(
            levelExitAnim, 
            PlayerManager.instancePlayer.Center, 
            Quaternion.identity, 
            PlayerManager.instancePlayer.transform
        );

        // The animation's trigger hides the player and its end starts the zone change.
        levelExitAnimInstance.animationTrigger += this.RemovePlayer;
        levelExitAnimInstance.animationEnd += this.StartLevelChange;

        if (sound != null)
        {
            SoundManager.Instance.GetAudioSource()
                .SetClip(sound)
                .SetType(Sounds.AudioType.SFX)
                .SetPosition(transform.position)
                .Play();
        }
    }

    void RemovePlayer()
    {
        PlayerManager.instancePlayer.Renderer.enabled = false;
    }

    void StartLevelChange()
    {
        Destroy(levelExitAnimInstance.gameObject);

        UIFade uiFade = UIFade.Instance;

        // Passes zoneOut only for a Specified exit whose zone name is longer than one character; a
        // name such as "A" falls through to the null branch.
        if (nextZoneType == NextZoneType.Specified && zoneOut.name != string.Empty && zoneOut.name.Length > 1)
        {
            UIFade.Instance.FadeOut(Color.black, () => GamePlayStateManager.Inst.ZoneCompleted(nextZoneType, zoneOut), 0.45f, false);
        }
        else
        {
            uiFade.FadeOut(Color.black, () => GamePlayStateManager.Inst.ZoneCompleted(nextZoneType, null), 0.45f, false);
        }
    }
}
