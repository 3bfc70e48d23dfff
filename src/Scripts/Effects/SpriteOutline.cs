using Localization;
using TMPro;
using UnityEngine;

/// <summary>
/// The outline drawn around an object the player can use (chest, altar, item on the floor, NPC) while the player
/// is near, with an optional label (the item's name, an amount). Sets the outline shader's properties of the
/// object's sprite material.
/// </summary>
public class SpriteOutline : MonoBehaviour
{
    public Color color = Color.white;
    [SerializeField] private float outlineSize = 1f;
    [SerializeField] private Renderer targetRenderer;
    [SerializeField] private TMP_Text label;

    private bool isShown;

    public void SetActive(bool isShow)
    {
        SetActive(isShow, null);
    }

    public void SetActive(bool isShow, int nameId)
    {
        SetActive(isShow, nameId != 0 ? LocalizationManager.GetText(nameId) : null);
    }

    public void SetActive(bool isShow, string text)
    {
        isShown = isShow;
        if (label != null)
        {
            label.text = text ?? string.Empty;
            label.color = color;
            label.gameObject.SetActive(isShow && enabled && !string.IsNullOrEmpty(text));
        }
        Apply();
    }

    public void SetColor(Color newColor)
    {
        color = newColor;
        if (label != null)
        {
            label.color = color;
        }
        Apply();
    }

    private void OnDisable()
    {
        if (label != null)
        {
            label.gameObject.SetActive(false);
        }
        Apply();
    }

    private void Apply()
    {
        if (targetRenderer == null)
        {
            targetRenderer = GetComponentInChildren<SpriteRenderer>(true);
            if (targetRenderer == null)
            {
                return;
            }
        }
        Material material = targetRenderer.material;
        material.SetFloat("_Outline", isShown && enabled ? 1 : 0);
        material.SetVector("_OutlineColor", color);
        material.SetFloat("_OutlineSize", outlineSize);
    }
}
