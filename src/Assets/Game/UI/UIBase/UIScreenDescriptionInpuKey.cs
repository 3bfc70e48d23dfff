using UnityEngine;

/// <summary>
/// Hint of a key that a screen answers to ("[Esc] Back"). The screen shows its hints while its input is enabled
/// (UIScreenTemplate.InitDescriptionKey / SetActiveDescriptionKey); <see cref="state"/> tells whether the option is
/// available right now, and the hint is visible only when it is.
/// </summary>
public class UIScreenDescriptionInpuKey : MonoBehaviour
{
    public bool state = true;

    [Tooltip("Action whose key name is written in keyName")]
    public ActionDescriptionInputType key;
    public UIText keyName;

    private bool isHiddenByScreen;

    public void SetStateAndApplyView(bool state)
    {
        this.state = state;
        ApplyView();
    }

    /// <summary> Shown or hidden together with the input of its screen </summary>
    public void SetVisibleByScreen(bool visible)
    {
        isHiddenByScreen = !visible;
        ApplyView();
    }

    private void ApplyView()
    {
        bool visible = state && !isHiddenByScreen;
        if (visible && keyName != null && GlobalInputManager.InterfaceActions != null)
        {
            keyName.SetText(InputActionKeyName.GetKeyName(GlobalInputManager.currentInputDeviceType, key));
        }
        gameObject.SetActive(visible);
    }
}
