using System.Collections;
using UnityEngine;

/// <summary>
/// The muzzle flash of a shot, taken from the zone's object pool at the barrel's end: it shows one of its variants
/// for a moment and goes back to the pool.
/// </summary>
public class GunFire : MonoBehaviour
{
    [SerializeField] private GameObject[] variants = new GameObject[0];
    [SerializeField] private float lifeTime = 0.1f;

    private Coroutine hide;

    /// <summary>
    /// Shows the flash variant of that index (the only one if there are no variants).
    /// </summary>
    public void Init(int variant)
    {
        if (variants != null && variants.Length > 0)
        {
            int shown = Mathf.Clamp(variant, 0, variants.Length - 1);
            for (int i = 0; i < variants.Length; i++)
            {
                if (variants[i] != null) variants[i].SetActive(i == shown);
            }
        }
        if (hide != null)
        {
            StopCoroutine(hide);
        }
        hide = StartCoroutine(Hide());
    }

    private IEnumerator Hide()
    {
        yield return new WaitForSeconds(lifeTime);
        hide = null;
        if (ZoneManager.Instance != null && ZoneManager.Instance.ZoneObjectPool != null)
        {
            ZoneManager.Instance.ZoneObjectPool.ReturnObject(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
