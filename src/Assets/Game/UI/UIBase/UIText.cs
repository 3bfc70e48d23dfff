using System;
using TMPro;

/// <summary>
/// Text element of the game's interface (a TextMesh Pro UGUI text) that tells when its text is set
/// (TVScreenLabel copies it into its shadow).
/// </summary>
public class UIText : TextMeshProUGUI
{
    public event Action OnChangeText;

    private string lastSetText;

    /// <summary> The text last given to the element </summary>
    public string getLastSetText => lastSetText ?? base.text;

    public override string text
    {
        get => base.text;
        set
        {
            base.text = value;
            lastSetText = value ?? string.Empty;
            OnChangeText?.Invoke();
        }
    }
}
