using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a sprite in an Image without stretching it: the image is fitted into the size it had at start, keeping the
/// proportions of the sprite.
/// </summary>
[RequireComponent(typeof(Image))]
public class UIAspectRatioImage : MonoBehaviour
{
    private Image image;
    private Vector2 maxSize;
    private bool isInit;

    private void Init()
    {
        if (isInit) return;
        isInit = true;
        image = GetComponent<Image>();
        maxSize = image.rectTransform.sizeDelta;
    }

    public void SetImage(Sprite sprite)
    {
        Init();
        image.sprite = sprite;

        if (sprite == null || sprite.rect.width <= 0 || sprite.rect.height <= 0)
        {
            return;
        }

        float aspect = sprite.rect.width / sprite.rect.height;
        Vector2 size = maxSize;
        if (size.x / size.y > aspect)
        {
            size.x = size.y * aspect;
        }
        else
        {
            size.y = size.x / aspect;
        }
        image.rectTransform.sizeDelta = size;
    }

    void OnEnable()
    {
        Init();
        image.enabled = true;
    }

    void OnDisable()
    {
        if (image != null)
        {
            image.enabled = false;
        }
    }
}
