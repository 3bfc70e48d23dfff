/*
 * Hides or shows the whole gameplay interface through one static flag. The most recently awakened
 * view applies it, either by canvas-group alpha and raycast blocking or, with no CanvasGroup, by
 * switching its Canvas off.
 */
using UnityEngine;

/// <summary>
/// Root view of the gameplay interface; hidden while the camera shows something else (FollowToObjectEffect).
/// </summary>
public class GameplayUIView : MonoBehaviour
{
    private static GameplayUIView instance;

    public CanvasGroup canvasGroup;

    public static bool isActiveView { get; private set; } = true;

    void Awake()
    {
        instance = this;
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
        // The flag is static, so a view created while the interface is hidden starts hidden.
        Apply();
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
            // Resets to visible so the next view does not start hidden.
            isActiveView = true;
        }
    }

    public static void SetActiveView(bool isActive)
    {
        isActiveView = isActive;
        if (instance != null)
        {
            instance.Apply();
        }
    }

    private void Apply()
    {
        if (canvasGroup != null)
        {
            canvasGroup.alpha = isActiveView ? 1f : 0f;
            canvasGroup.blocksRaycasts = isActiveView;
        }
        else
        {
            var canvas = GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.enabled = isActiveView;
            }
        }
    }
}
