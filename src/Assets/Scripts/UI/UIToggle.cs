using System;
using UnityEngine.UI;

/// <summary>
/// Toggle of the option windows: reports the player's changes to the callback given to Init; Set shows a value
/// without reporting it.
/// </summary>
public class UIToggle : Toggle
{
    private Action<bool> onChange;
    private bool isListening;
    private bool isSetting;

    public void Init(Action<bool> onChange)
    {
        this.onChange = onChange;
        if (!isListening)
        {
            isListening = true;
            onValueChanged.AddListener(OnChanged);
        }
    }

    public void Set(bool value)
    {
        isSetting = true;
        isOn = value;
        isSetting = false;
    }

    private void OnChanged(bool value)
    {
        if (!isSetting)
        {
            onChange?.Invoke(value);
        }
    }
}
