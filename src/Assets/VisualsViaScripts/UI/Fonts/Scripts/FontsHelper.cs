using Localization;
using TMPro;
using UnityEngine;

/// <summary>
/// Fonts of the interface per language (the FontsDataBase in Resources). A text keeps the variant of its own font
/// (regular, shadowed, outlined...), read from the font's name, and gets that variant of the language's font.
/// </summary>
public static class FontsHelper
{
    private const string databasePath = "Localization/FontBase";

    private static FontsDataBase Database
    {
        get { return Resources.Load<FontsDataBase>(databasePath); }
    }

    /// <summary> The language's font in the given variant (the regular one if the variant is missing); null if the language has none </summary>
    public static TMP_FontAsset GetLocalizationFont(GameLanguage language, FontVariant variant)
    {
        var database = Database;
        if (database == null)
        {
            Debug.LogError("Fail load FontsDataBase");
            return null;
        }

        var fonts = database.GetLocalizationFont(language);
        if (fonts == null)
        {
            return null;
        }

        TMP_FontAsset font = null;
        switch (variant)
        {
            case FontVariant.Shadowed: font = fonts.fontShadowed; break;
            case FontVariant.Outlined: font = fonts.fontOutlined; break;
            case FontVariant.OutlinedLoading: font = fonts.fontOutlinedLoading; break;
            case FontVariant.OutlinedMenu: font = fonts.fontOutlinedMenu; break;
        }
        return font != null ? font : fonts.font;
    }

    /// <summary> Font of the legacy UI texts for the language </summary>
    public static Font GetFont(GameLanguage language)
    {
        var database = Database;
        if (database == null)
        {
            Debug.LogError("Fail load FontsDataBase");
            return null;
        }
        return database.GetFont(language);
    }

    /// <summary> Variant of a font by its name ("Main SDF Outlined Menu" -> OutlinedMenu) </summary>
    public static FontVariant GetFontVariant(string fontName)
    {
        string name = Normalize(fontName);
        if (name.Contains("outlinedloading") || name.Contains("outlineloading")) return FontVariant.OutlinedLoading;
        if (name.Contains("outlinedmenu") || name.Contains("outlinemenu")) return FontVariant.OutlinedMenu;
        if (name.Contains("outline")) return FontVariant.Outlined;
        if (name.Contains("shadow")) return FontVariant.Shadowed;
        return FontVariant.Regular;
    }

    /// <summary> Fonts that have capital letters only ("... Caps", "... Uppercase") </summary>
    public static bool IsAllUppercase(string fontName)
    {
        string name = Normalize(fontName);
        return name.Contains("caps") || name.Contains("uppercase");
    }

    private static string Normalize(string fontName)
    {
        if (string.IsNullOrEmpty(fontName))
        {
            return string.Empty;
        }
        return fontName.ToLowerInvariant().Replace(" ", "").Replace("_", "").Replace("-", "");
    }
}
