/*
 * Destroys its own object timeToLive seconds after Start, 0.33 by default.
 */
using System.Collections;
using UnityEngine;

public class StoneExplosion : MonoBehaviour
{
    public float timeToLive = 0.33f;

    private void Start()
    {
        StartCoroutine(DisappearTimer());
    }

    IEnumerator DisappearTimer()
    {
        yield return new WaitForSeconds(timeToLive);
        Destroy(gameObject);
    }
}
