/*
 * Serializable floor entry with a shine amount, a chance and a source object whose SpriteRenderer
 * sprite and shared material are read lazily and cached.
 */
using UnityEngine;

[System.Serializable]
public class FloorProperty
{
    /// <summary>
    /// True only for shininiss above zero; the slider range is 0 to 1.
    /// </summary>
    public bool isShininess { get { return (shininiss > 0); } }
    [Range(0, 1f)] public float shininiss;
    [Range(0, 100f)] public float chance;
    public GameObject sourceObject;

    /// <summary>
    /// Caches are non-serialized, so they refill on first read and again whenever sourceObject is
    /// swapped for another object.
    /// </summary>
    [System.NonSerialized] private Sprite cacheSprite;
    [System.NonSerialized] private Material cacheMaterial;
    [System.NonSerialized] private GameObject cacheSource;
    public Sprite sprite
    {
        get
        {
            if (cacheSource != sourceObject || cacheSprite == null)
            {
                FillData(sourceObject);
            }
            return cacheSprite;
        }
    }

    public Material material
    {
        get
        {
            if (cacheSource != sourceObject || cacheMaterial == null)
            {
                FillData(sourceObject);
            }
            return cacheMaterial;
        }
    }

    /// <summary>
    /// Reads both values from sourceObject's SpriteRenderer, which must exist, and records the
    /// source so later reads can tell when it changed.
    /// </summary>
    void FillData(GameObject source)
    {
        cacheSource = source;
        cacheSprite = sourceObject.GetComponent<SpriteRenderer>().sprite;
        cacheMaterial = sourceObject.GetComponent<SpriteRenderer>().sharedMaterial;
    }
}
