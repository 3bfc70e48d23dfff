/*
 * Sizes and configures a tooltip-style popup panel for inventory items. The three Toggle methods
 * choose which parts (usage text, stats text, icon and its background) are enabled and move the
 * description's lower-left offset. AdjustWindowForText then recomputes the window and text box
 * sizes from the text components' preferred sizes. Awake caches the rect transforms and the
 * description's default offset, so it must run before any toggle or resize call.
 */
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIDescriptionPopupWindow : MonoBehaviour
{
    private const float DefaultMargin = 20f;
    public RectTransform rectTransform;

    public RectTransform descriptionRT;
    public RectTransform statsRT;

    public CanvasGroup canvas;

    public UIText header;
    public UIText description;
    public UIText usage;
    public UIText stats;

    public Image frame;
    public Image innerImage;
    public Image iconBackground;
    public Image icon;
    public float minWidth = 270;

    private RectTransform _descriptionRt;
    private RectTransform _innerImage;
    private RectTransform _iconBgRt;
    private Vector2 _defaultDescriptionOffset;

    public string UsageTitle => LocalizationManager.GetText(878);
    public string StatsTitle => LocalizationManager.GetText(879);

    public void AdjustWindowForText()
    {
        // The window is resized once, each text mesh is rebuilt, and the window is resized again,
        // so the second pass measures meshes built for the current text and layout.
        CalculateAndResize();
        header.ForceMeshUpdate();
        description.ForceMeshUpdate();
        usage.ForceMeshUpdate();
        stats.ForceMeshUpdate();
        CalculateAndResize();
    }

    public void ToggleInfoForEmptySlot()
    {
        usage.enabled = false;
        stats.enabled = false;
        icon.enabled = false;
        iconBackground.enabled = false;
        // With the icon column hidden, the description's left edge moves in to DefaultMargin (20)
        // and keeps its default bottom offset.
        _descriptionRt.offsetMin = new Vector2(DefaultMargin, _defaultDescriptionOffset.y);
    }

    public void ToggleInfoForStatsItem()
    {
        usage.enabled = true;
        stats.enabled = true;
        icon.enabled = true;
        iconBackground.enabled = true;
        _descriptionRt.offsetMin = _defaultDescriptionOffset;
    }

    public void ToggleInfoForRegularItem()
    {
        icon.enabled = true;
        usage.enabled = false;
        stats.enabled = false;
        iconBackground.enabled = true;
        _descriptionRt.offsetMin = _defaultDescriptionOffset;
    }

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        _descriptionRt = description.gameObject.transform as RectTransform;
        _innerImage = innerImage.gameObject.transform as RectTransform;
        _iconBgRt = iconBackground.gameObject.transform as RectTransform;
        // Captured once so the stat and regular item modes can restore the offset that the
        // empty-slot mode overrides.
        _defaultDescriptionOffset = _descriptionRt.offsetMin;
    }

    private void CalculateAndResize()
    {
        // offsetMax is negative when the inner image is inset from the right or top, so negating
        // it adds both insets: offsetMin (10,10) and offsetMax (-10,-10) give margins of 20 on
        // each axis.
        float margins2Width = _innerImage.offsetMin.x + -_innerImage.offsetMax.x;
        float margins2Height = _innerImage.offsetMin.y + -_innerImage.offsetMax.y;

        float width = header.preferredWidth + margins2Width + 40;
        float headerHeight = header.preferredHeight;

        // Disabled parts add zero height, so the toggle mode chosen before resizing changes the
        // total.
        var iconHeight = iconBackground.enabled ? _iconBgRt.sizeDelta.y : 0f;

        float descriptionHeight = description.preferredHeight;
        float usageTextHeight = usage.enabled ? usage.preferredHeight : 0f;
        float statsTextHeight = stats.enabled ? stats.preferredHeight : 0f;

        float width2Set = Mathf.Max(minWidth, width);
        // Outer margins are counted twice and DefaultMargin four times. With margins 20, header
        // 30, icon 64, description 100 and stats 0 the height is 20+20+30+20+64+20+100+20+0+20 =
        // 314.
        float height2Set = margins2Height + DefaultMargin +
                           headerHeight + DefaultMargin +
                           iconHeight + DefaultMargin +
                           descriptionHeight + DefaultMargin +
                           statsTextHeight + margins2Height;
        //Вручную ставим слотам высоту
        statsRT.sizeDelta = new Vector2(
            statsRT.sizeDelta.x,
            statsTextHeight);
        descriptionRT.sizeDelta = new Vector2(
            descriptionRT.sizeDelta.x,
            descriptionHeight);
        //Меняем размер главного окна
        rectTransform.sizeDelta = new Vector2(width2Set, height2Set);
    }
}
