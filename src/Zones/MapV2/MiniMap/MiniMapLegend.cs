using UnityEngine;

/// <summary> The panel of the minimap that explains its symbols </summary>
public class MiniMapLegend : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
