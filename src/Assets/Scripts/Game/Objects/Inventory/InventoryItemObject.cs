/*
 * Shows an inventory SlotItem as a world object through its SpriteRenderer, using the item's
 * worldIcon when one is set and its icon otherwise.
 */
using InventorySystem;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class InventoryItemObject : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public RectTransform rect;

    public SlotItem item;

    void OnEnable()
    {
        rect = gameObject.GetComponent<RectTransform>();
        spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Needs item and item.data assigned, and OnEnable to have cached the components, before it is
    /// called.
    /// </summary>
    public void Initialize()
    {
        SetSprite();
        SetRect();
    }

    private void SetSprite()
    {
        spriteRenderer.sprite = item.data.worldIcon == null ? item.data.icon : item.data.worldIcon;
    }

    private void SetRect()
    {
    }
}
