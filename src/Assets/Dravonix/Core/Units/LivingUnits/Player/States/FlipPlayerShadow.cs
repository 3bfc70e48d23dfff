/*
 * StartFlip hides the normal shadow, shows the roll shadow and triggers its animator. The roll
 * ends by an explicit StopFlip or by Update once the given time has passed, and both restore the
 * normal shadow.
 */
using UnityEngine;

/// <summary>
/// Shadow of the player during a roll: shown (animated in the roll direction) while the roll lasts.
/// </summary>
public class FlipPlayerShadow : MonoBehaviour
{
    [Tooltip("Тень игрока, которая скрывается на время кувырка")]
    public SpriteRenderer playerShadow;
    [Tooltip("Тень кувырка")]
    public SpriteRenderer flipShadow;
    [Tooltip("Аниматор тени кувырка (параметр Direction, триггер Flip)")]
    public Animator animator;

    public bool IsFlipping { get; private set; }

    private float endTime;

    public void StartFlip(Direction8 direction, float time)
    {
        IsFlipping = true;
        // For example, time 0.5 at Time.time 10 gives endTime 10.5, and the first Update at or
        // after 10.5 stops the roll.
        endTime = Time.time + time;

        if (playerShadow != null) playerShadow.enabled = false;
        if (flipShadow != null) flipShadow.enabled = true;
        if (animator != null)
        {
            // The Direction8 value goes to the animator as its integer value.
            animator.SetInteger("Direction", (int)direction);
            animator.SetTrigger("Flip");
        }
    }

    public void StopFlip()
    {
        IsFlipping = false;
        if (playerShadow != null) playerShadow.enabled = true;
        if (flipShadow != null) flipShadow.enabled = false;
    }

    private void Update()
    {
        if (IsFlipping && Time.time >= endTime)
        {
            StopFlip();
        }
    }
}
