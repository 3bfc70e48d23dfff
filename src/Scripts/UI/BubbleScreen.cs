using UnityEngine;

/// <summary>
/// Message in the screen's message column (UIGameMessages.DisplayText): appears at its start position, moves
/// in its show time to the position where messages vanish and switches itself off there.
/// </summary>
public class BubbleScreen : MonoBehaviour
{
    public UIText text;
    public float showTime = 3f;

    private RectTransform _rectTransform;
    private Vector2 startPosition;
    private Vector2 disablePosition;
    private float timer;

    public RectTransform rectTransform
    {
        get
        {
            if (_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }
            return _rectTransform;
        }
    }

    public void ShowText(string message, Color color, Vector2 startPosition, Vector2 disablePosition)
    {
        this.startPosition = startPosition;
        this.disablePosition = disablePosition;
        timer = 0;

        if (text != null)
        {
            text.SetText(message);
            text.color = color;
        }
        rectTransform.anchoredPosition = startPosition;
    }

    void Update()
    {
        timer += Time.unscaledDeltaTime;

        rectTransform.anchoredPosition = Vector2.Lerp(startPosition, disablePosition, timer / showTime);

        if (timer >= showTime)
        {
            gameObject.SetActive(false);
        }
    }
}
