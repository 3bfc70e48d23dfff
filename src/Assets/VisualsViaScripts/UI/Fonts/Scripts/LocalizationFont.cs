/*
 * One language's font assets: plain, outlined, outlined for menu and loading screens, and
 * shadowed.
 */
using Localization;
using System;
using TMPro;

[Serializable]
public class LocalizationFont
{
    public GameLanguage language;
    public TMP_FontAsset font;
    public TMP_FontAsset fontOutlined;
    public TMP_FontAsset fontOutlinedMenu;
    public TMP_FontAsset fontOutlinedLoading;
    public TMP_FontAsset fontShadowed;
}
