using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Option switched with left and right buttons (screen resolution...): shows the current option and reports the
/// player's choice (its index in <see cref="options"/>) to the callback given to Init.
/// </summary>
public class UIHorizontalSwitcher : MonoBehaviour
{
    public List<StringIntPair> options = new List<StringIntPair>();
    public UIText label;
    public Button leftButton;
    public Button rightButton;

    public int currentOption { get; private set; }

    private Action<int> onChange;
    private bool isListening;

    public void Init(Action<int> onChange)
    {
        this.onChange = onChange;
        if (!isListening)
        {
            isListening = true;
            if (leftButton != null) leftButton.onClick.AddListener(Previous);
            if (rightButton != null) rightButton.onClick.AddListener(Next);
        }
        ApplyView();
    }

    /// <summary> Shows the option without reporting it </summary>
    public void SetCurrentOption(int index)
    {
        if (options == null || options.Count == 0)
        {
            currentOption = 0;
        }
        else
        {
            currentOption = Mathf.Clamp(index, 0, options.Count - 1);
        }
        ApplyView();
    }

    public void Next()
    {
        Switch(1);
    }

    public void Previous()
    {
        Switch(-1);
    }

    private void Switch(int step)
    {
        if (options == null || options.Count == 0)
        {
            return;
        }
        currentOption = (currentOption + step + options.Count) % options.Count;
        ApplyView();
        onChange?.Invoke(currentOption);
    }

    private void ApplyView()
    {
        if (label == null || options == null || currentOption >= options.Count)
        {
            return;
        }
        label.SetText(options[currentOption].text);
    }
}
