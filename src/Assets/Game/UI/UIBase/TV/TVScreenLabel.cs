/*
 * Mirrors a label's text into a shadow label: the text is copied once on Start and again each time
 * the label raises OnChangeText, until this object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TVScreenLabel : MonoBehaviour
{
    public UIText text;
    public UIText shadow;

    [InspectorButton("UpdateShadowText")]
    public bool opdateShadow;

    private void Start()
    {
        UpdateShadowText();
        text.OnChangeText += UpdateShadowText;
    }

    private void OnDestroy()
    {
        text.OnChangeText -= UpdateShadowText;
    }

    private void UpdateShadowText()
    {
        shadow.SetText(text.getLastSetText);
    }
}
