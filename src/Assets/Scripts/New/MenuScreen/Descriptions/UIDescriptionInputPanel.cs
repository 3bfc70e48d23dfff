using System;
using System.Collections.Generic;
using Localization;
using UnityEngine;

/// <summary>
/// Panel at the bottom of the screen with the keys the player can press now and what they do ("[Esc] Skip"). Widgets add
/// and remove their key descriptions; the panel shows itself while it has any (OnShowPanel, animated by
/// UIDescriptionPanelAnimator).
/// </summary>
public class UIDescriptionInputPanel : MonoBehaviour
{
    private static UIDescriptionInputPanel _instance;

    public static UIDescriptionInputPanel instance
    {
        get
        {
            if (_instance == null)
            {
                // a scene being unloaded may destroy the panel before the widgets that still hide their keys in it
                var found = FindObjectOfType<UIDescriptionInputPanel>();
                if (found != null) _instance = found;
            }
            return _instance;
        }
    }

    public RectTransform rectTransform;
    public RectTransform content;
    public UIText itemPrefab;

    public event Action<bool> OnShowPanel;

    private readonly List<DesciptionKey> shownKeys = new List<DesciptionKey>();
    private readonly List<UIText> items = new List<UIText>();

    public float Height
    {
        get
        {
            var rt = rectTransform != null ? rectTransform : transform as RectTransform;
            return rt != null ? rt.rect.height : 0f;
        }
    }

    public bool IsShown => shownKeys.Count > 0;

    void Awake()
    {
        _instance = this;
    }

    public void ShowDescriptionsKey(DesciptionKey[] keys)
    {
        bool wasShown = IsShown;
        foreach (var key in keys)
        {
            if (!shownKeys.Contains(key))
            {
                shownKeys.Add(key);
            }
        }
        Refresh(wasShown);
    }

    public void HideDescriptions(DesciptionKey[] keys)
    {
        bool wasShown = IsShown;
        foreach (var key in keys)
        {
            shownKeys.Remove(key);
        }
        Refresh(wasShown);
    }

    private void Refresh(bool wasShown)
    {
        for (int i = 0; i < shownKeys.Count; i++)
        {
            var item = GetItem(i);
            if (item == null) break;
            item.gameObject.SetActive(true);
            var key = shownKeys[i];
            string keyName = "[" + InputActionKeyName.GetKeyName(GlobalInputManager.currentInputDeviceType, key.key) + "]";
            item.SetText(key.textId > 0 ? keyName + " " + LocalizationManager.GetText(key.textId) : keyName);
        }
        for (int i = shownKeys.Count; i < items.Count; i++)
        {
            items[i].gameObject.SetActive(false);
        }

        if (wasShown != IsShown)
        {
            OnShowPanel?.Invoke(IsShown);
        }
    }

    private UIText GetItem(int index)
    {
        if (itemPrefab == null)
        {
            return null;
        }
        while (items.Count <= index)
        {
            items.Add(Instantiate(itemPrefab, content != null ? content : transform));
        }
        return items[index];
    }
}
