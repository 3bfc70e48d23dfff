/*
 * Plays a pooled dodge effect made of a start animation and a trail, both keyed by the eight-way
 * direction. The object returns to the zone pool only once both the main end and the trail end
 * callbacks have fired, in either order.
 */
using UnityEngine;

public class PlayerDodgeVFXContainer : MonoBehaviour {
    public Animator   animStart;
    public Animator   animTrail;
    public GameObject trail;
    private Direction8 currentDir;
    private bool mainEnd, trailEnd;

    public void Init(Direction8 direction) {
        currentDir = direction;

        animStart.SetInteger("Direction", (int)currentDir);
        animStart.SetTrigger("Start");

        trail.SetActive(true);

        animTrail.SetInteger("Direction", (int)currentDir);
        animTrail.SetTrigger("Start");
    }

    public void ForceHideTrail() {
        trail.SetActive(false);
        TrailAnimEnd();
    }

    public void MainAnimEnd() {
        mainEnd = true;
        if (trailEnd) {
            ReturnToPool();
        }
    }

    public void TrailAnimEnd() {
        trailEnd = true;
        if (mainEnd) {
            ReturnToPool();
        }
    }

    private void ReturnToPool() {
        ZoneManager.Instance.ZoneObjectPool.ReturnObject(gameObject);
    }

    /// <summary>
    /// Resets the end flags and the transforms so that a reused instance starts unrotated, at unit
    /// scale, with the trail at its origin.
    /// </summary>
    private void OnDisable() {
        mainEnd  = false;
        trailEnd = false;
        transform.eulerAngles = Vector3.zero;
        transform.localScale = Vector3.one;
        trail.transform.eulerAngles = Vector3.zero;
        trail.transform.localPosition = Vector3.zero;
        trail.transform.localScale = Vector3.one;
    }
}
