/*
 * Swaps a TextMeshPro font for the one set for the current language. It keeps the font variant and
 * the uppercase style taken from the original font at Awake. The font is applied once the game is
 * initialized, or right away if it already is, and again on each language change while the object
 * is enabled.
 */
using TMPro;
using UnityEngine;
using Localization;

public class FontSubstituter : MonoBehaviour
{
    private TextMeshPro text;
    private TMP_FontAsset defaultFont;
    private bool isAllUppercase;
    private FontVariant fontVariant;

    private void Awake()
    {
        text = GetComponent<TextMeshPro>();
        // Without a TextMeshPro every other method returns early.
        if (text == null)
        {
            Debug.LogError("Component TextMeshPro is not found");
            return;
        }

        SaveDefaultSettings();

        if (GameInitializer.isInitialized)
        {
            SetFont();
        }
        else
        {
            // Waits for initialization because the language and font lookup are not ready before
            // it.
            GameInitializer.OnGameInitializationSuccessful += SetFont;
        }
    }

    private void OnEnable()
    {
        if (text == null)
        {
            return;
        }
        // Removing before adding keeps a single handler even when OnEnable runs more than once.
        LocalizationManager.OnChangeLanguage -= SetFont;
        LocalizationManager.OnChangeLanguage += SetFont;
    }

    private void OnDisable()
    {
        if (text == null)
        {
            return;
        }
        LocalizationManager.OnChangeLanguage -= SetFont;
    }

    private void SetFont()
    {
        if (text == null)
        {
            return;
        }

        // Falls back to the font captured at Awake when the language has no matching font.
        var font = FontsHelper.GetLocalizationFont(LocalizationManager.currentLanguage, fontVariant);

        if (font != null)
        {
            text.font = font;
        }
        else
        {
            text.font = defaultFont;
        }

        // Uppercase is reapplied from the flag captured at Awake, not from the current style.
        SetAllUppercase(isAllUppercase);
    }

    private void SetAllUppercase(bool state)
    {
        if (state)
        {
            text.fontStyle |= FontStyles.UpperCase;
        }
        else
        {
            text.fontStyle &= ~FontStyles.UpperCase;
        }
    }

    private void SaveDefaultSettings()
    {
        defaultFont = text.font;
        var defaultFontName = defaultFont.name;

        // Uppercase counts as on when the style already has it or FontsHelper reports it from the
        // font name.
        if (text.fontStyle.HasFlag(FontStyles.UpperCase) || FontsHelper.IsAllUppercase(defaultFontName))
        {
            isAllUppercase = true;
        }

        fontVariant = FontsHelper.GetFontVariant(defaultFontName);
    }
}
