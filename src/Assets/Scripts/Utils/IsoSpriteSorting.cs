using UnityEngine;

// Draw order of an object of the isometric world: what stands lower on the screen is drawn in front.
// The renderers of the object keep their order among themselves. The local player's (player) wins a tie
// with objects standing on the same line; other players' do not.
public class IsoSpriteSorting : MonoBehaviour
{
    public const float UnitsToOrder = 100f;

    public bool player = true;
    public Vector3 sorterPositionOffset;

    private Renderer[] renderers;
    private int[] ownOrders;

    public int SortingOrder { get; private set; }

    private void Awake()
    {
        renderers = GetComponentsInChildren<Renderer>(true);
        ownOrders = new int[renderers.Length];
        for (int i = 0; i < renderers.Length; i++)
            ownOrders[i] = renderers[i].sortingOrder;
    }

    private void LateUpdate()
    {
        if (renderers == null) return;
        float y = transform.position.y + sorterPositionOffset.y;
        SortingOrder = -Mathf.RoundToInt(y * UnitsToOrder) * 2 + (player ? 1 : 0);
        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i] != null) renderers[i].sortingOrder = ownOrders[i] + SortingOrder;
        }
    }
}
