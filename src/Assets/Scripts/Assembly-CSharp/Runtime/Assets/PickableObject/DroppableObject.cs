using UnityEngine;

/// <summary>
/// Something dropped on the floor (items, money, intelligence): it flies in a short arc from where it was dropped
/// to its place (ItemDroperHelper.DropItems), then AnimEnd is called.
/// </summary>
public abstract class DroppableObject : MonoBehaviour
{
    [Header("Настройки DroppableObject")]
    [Tooltip("Время полёта при выпадении, сек.")]
    public float dropDuration = 0.4f;
    [Tooltip("Высота дуги при выпадении")]
    public float dropHeight = 0.5f;

    private bool isDropping;
    private float dropTime;
    private Vector3 dropFrom;
    private Vector3 dropTo;
    private ItemDropperAnimationCallback onDropped;

    public bool IsDropping => isDropping;

    public void AnimateDrop(Vector3 from, Vector3 to, ItemDropperAnimationCallback callback = null)
    {
        dropFrom = from;
        dropTo = to;
        onDropped = callback;
        dropTime = 0f;
        isDropping = true;
        transform.position = from;
        if (dropDuration <= 0f)
        {
            FinishDrop();
        }
    }

    private void Update()
    {
        if (!isDropping)
        {
            return;
        }
        dropTime += Time.deltaTime;
        float t = Mathf.Clamp01(dropTime / dropDuration);
        Vector3 position = Vector3.Lerp(dropFrom, dropTo, t);
        position.y += dropHeight * 4f * t * (1f - t);
        transform.position = position;
        if (t >= 1f)
        {
            FinishDrop();
        }
    }

    private void FinishDrop()
    {
        isDropping = false;
        transform.position = dropTo;
        var callback = onDropped;
        onDropped = null;
        callback?.Invoke(gameObject);
        AnimEnd();
    }

    /// <summary>
    /// The object lies at its place.
    /// </summary>
    protected abstract void AnimEnd();
}
