using UnityEngine;

public static class ColorHelper
{
    public static readonly Color Orange = new Color(1f, 0.5f, 0f, 1f);
    public static readonly Color Aqua = new Color(0f, 1f, 1f, 1f);
    public static readonly Color Blue = new Color(0f, 0f, 1f, 1f);

    // Same colour at half its alpha
    public static Color HalfAlpha(this Color c)
    {
        return new Color(c.r, c.g, c.b, c.a * 0.5f);
    }

    // Saturation (HSV) changed by percents (-100..100)
    public static Color AddS(Color c, float percents)
    {
        Color.RGBToHSV(c, out float h, out float s, out float v);
        Color r = Color.HSVToRGB(h, Mathf.Clamp01(s + percents / 100f), v);
        r.a = c.a;
        return r;
    }

    // Value (HSV brightness) changed by percents (-100..100)
    public static Color AddV(Color c, float percents)
    {
        Color.RGBToHSV(c, out float h, out float s, out float v);
        Color r = Color.HSVToRGB(h, s, Mathf.Clamp01(v + percents / 100f));
        r.a = c.a;
        return r;
    }

    // Rich text in the colour (a name or #hex)
    public static string ColorText(string color, string text)
    {
        return "<color=" + color + ">" + text + "</color>";
    }

    // The colour names of rarities are the ones the weapon texts use
    public static string Rarity2ColorName(RarityType rarity)
    {
        return WeaponPartTools.Rarity2ColorName(rarity);
    }

    // The colours of those names as rich text draws them
    public static Color Rarity2Color(RarityType rarity)
    {
        switch (Rarity2ColorName(rarity))
        {
            case "green": return new Color(0f, 1f, 0f, 1f);
            case "yellow": return new Color(1f, 1f, 0f, 1f);
            case "red": return new Color(1f, 0f, 0f, 1f);
            case "purple": return new Color(160f / 255f, 32f / 255f, 240f / 255f, 1f);
            default: return Color.white;
        }
    }
}
