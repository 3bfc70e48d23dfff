/*
 * Swaps the static sprite for the animated, glowing lit state, either when Activate is called or
 * on enable when isActive is ticked in the inspector.
 */
using UnityEngine;

public class Candelabra : MonoBehaviour
{
    [SerializeField] private bool isActive;
    [SerializeField] private SpriteRenderer mainSprite;
    [SerializeField] private Animator animator;
    [SerializeField] private GameObject glow;

    private void OnEnable()
    {
        if (isActive)
            Activate();
    }

    public void Activate()
    {
        mainSprite.enabled = false;
        animator.SetBool("Activate", true);
        glow.SetActive(true);
    }
}
