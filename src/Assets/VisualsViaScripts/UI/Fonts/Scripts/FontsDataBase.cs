/*
 * Maps languages to font sets. GetFont returns the first matching entry's source font, and uses
 * the default font when the language is missing or its font is null. GetLocalizationFont returns
 * the whole entry only when it has a font, and null otherwise.
 */
using Localization;
using TMPro;
using UnityEngine;

[CreateAssetMenu(fileName = "FontBase", menuName = "Localization/FontBase")]
public class FontsDataBase : ScriptableObject
{
    [SerializeField] private LocalizationFont[] fonts;
    [SerializeField] private TMP_FontAsset defaultFont;

    public Font GetFont(GameLanguage language)
    {
        foreach (var font in fonts)
        {
            if (font.language == language)
            {
                if (font.font == null)
                {
                    return defaultFont.sourceFontFile;
                }
                return font.font.sourceFontFile;
            }
        }

        return defaultFont.sourceFontFile;
    }

    public LocalizationFont GetLocalizationFont(GameLanguage language)
    {
        foreach (var font in fonts)
        {
            if (font.language == language && font.font != null)
            {
                return font;
            }
        }

        // Callers must handle null when no entry with a font exists for the language.
        return null;
    }    
}
