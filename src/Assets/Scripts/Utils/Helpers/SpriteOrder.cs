using UnityEngine;

// Sorting order of the object's sprite by its height on the screen: lower stands in front
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteOrder : MonoBehaviour
{
    public const float UnitsToOrder = 100f;

    [SerializeField] private int orderOffset;
    private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void LateUpdate()
    {
        if (spriteRenderer == null) return;
        spriteRenderer.sortingOrder = Mathf.RoundToInt(-transform.position.y * UnitsToOrder) + orderOffset;
    }
}
