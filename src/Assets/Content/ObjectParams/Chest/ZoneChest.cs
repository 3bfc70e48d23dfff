/*
 * Inspector data for chest contents: a lazily cached view of a source object's sprite and shared
 * material, plus pairs of rarity or loot type with a probability. The sprite and material are
 * re-read together whenever sourceObject is reassigned or either cached value is null.
 */
using System;
using UnityEngine;

[Serializable]
public class ViewItemProperty
{
    public GameObject sourceObject;

    /// <summary>
    /// The NonSerialized caches are rebuilt at runtime and are not saved with the asset.
    /// </summary>
    [NonSerialized]
    private Sprite cacheSprite;
    [NonSerialized]
    private Material cacheMaterial;
    [NonSerialized]
    private GameObject cacheSource;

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
    /// Refreshes both cached values at once from the SpriteRenderer on sourceObject and records
    /// which object they came from, so sourceObject must carry a SpriteRenderer.
    /// </summary>
    private void FillData(GameObject source)
    {
        cacheSource = source;
        var spriteRenderer = sourceObject.GetComponent<SpriteRenderer>();
        cacheSprite = spriteRenderer.sprite;
        cacheMaterial = spriteRenderer.sharedMaterial;
    }
}

[Serializable]
public class RarityProbability
{
    public RarityType rarity;
    /// <summary>
    /// The inspector slider keeps probability between 0 and 100.
    /// </summary>
    [Range(0, 100)]
    public int probability;
}

[Serializable]
public class LootProbability
{
    public LootType loot;
    [Range(0, 100)]
    public int probability;
}
