/*
 * Loops a delay, then switches damageArea on for an active period, then off again, with each wait
 * stretched by a random extra amount. Each enable restarts the loop. When isExplosion is set, the
 * parent's RoomProperty destroy event is relayed to this trap's OnDestroy event.
 */
using System.Collections;
using UnityEngine;

public class ElectroTrap : MonoBehaviour
{
    public float timeActive;
    public float randomActiveTime;
    public float timeDelay;
    public float randomDelayTime;

    public GameObject damageArea;
    public ExplosionComponent explosion;
    public bool isExplosion = true;
    private RoomProperty roomProperty;

    public UnityEngine.Events.UnityEvent OnDestroy;

    void OnEnable()
    {
        // Clears any running loop so re-enabling never leaves two cycles running at once.
        StopAllCoroutines();
        StartCoroutine(ActivateLightning());
    }

    void Awake()
    {
        // Requires a parent transform; the RoomProperty is looked up on the parent.
        roomProperty = transform.parent.gameObject.GetComponent<RoomProperty>();
        if (isExplosion && roomProperty != null)
        {
            roomProperty.OnDestroy += () =>
            {
                OnDestroy.Invoke();
            };
        }
    }

    private IEnumerator ActivateLightning()
    {
        // Float Range includes both ends: timeDelay 2 and randomDelayTime 1 give a wait of 2 to 3
        // seconds.
        yield return new WaitForSeconds(timeDelay + Random.Range(0, randomDelayTime));
        damageArea.SetActive(true);
        yield return new WaitForSeconds(timeActive + Random.Range(0, randomActiveTime));
        damageArea.SetActive(false);
        // Each cycle starts a fresh coroutine instead of looping inside this one.
        StartCoroutine(ActivateLightning());
    }
}
