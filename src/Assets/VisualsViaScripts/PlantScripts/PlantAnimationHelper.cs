/*
 * Plays the Disturb trigger when the RoomProperty on the same object reports displayed damage. It
 * stays quiet until OnDisturbAnimEnd re-arms it.
 */
using UnityEngine;

public class PlantAnimationHelper : MonoBehaviour
{
    private Animator ani;
    private bool canAnimate = true;
    private RoomProperty rp;

    void Start()
    {
        ani = GetComponent<Animator>();
        rp = GetComponent<RoomProperty>();
        rp.OnDisplayDamage += OnDisturbance;
    }

    public void OnDisturbance()
    {
        if (!canAnimate)
        {
            return;
        }
        // No disturb animation while a damage animation state above zero is active.
        if (rp.CurrentDamageAnimState > 0)
        {
            return;
        }
        ani.SetTrigger("Disturb");
        canAnimate = false;
    }

    public void OnDisturbAnimEnd()
    {
        canAnimate = true;
    }
}
