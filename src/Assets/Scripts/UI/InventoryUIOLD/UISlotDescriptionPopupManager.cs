/*
 * Singleton that drives one shared item description popup. Show fills the window and, only if the
 * header text is non-empty, starts a wait. Update then moves from waiting to a 0.25 s fade-in,
 * placing the window on the first fading frame. Show and Hide both call ResetWindow, which zeroes
 * alpha and clears every state flag, so a new Show cancels any pending display. OverrideParent
 * makes the next placement stretch the window over a given rect instead of positioning it beside
 * the item, and Hide undoes that. Timing uses unscaled time, so it is unaffected by
 * Time.timeScale.
 */
using Localization;
using UnityEngine;

public class UISlotDescriptionPopupManager : MonoBehaviour
{
    public UIDescriptionPopupWindow window;
    public static UISlotDescriptionPopupManager inst;

    /// <summary>
    /// Reused buffer for GetWorldCorners, so placing the window allocates no array.
    /// </summary>
    private Vector3[] popupCorners = new Vector3[4];

    private bool waiting;
    private bool showing;
    private bool filled;
    private bool placed;
    private bool fast;

    private GameObject lastGO;
    private ICanShowPopup lastChallenger;

    private float timeStartWait;
    private float timeStartShowing;
    private float time2wait;

    private const float time2show = 0.25f;

    private string tempTextHeader;

    private RectTransform _parentOverride;

    private RectTransform _originalParent;
    private RectTransform _windowRT;
    private Vector2 _originalAnchorMin;
    private Vector2 _originalAnchorMax;
    private Vector2 _originalSideDelta;
    
    private const float gap = 0f;
    private const int charLimit = 15;
    private const char space = ' ';

    private void Awake()
    {
        // Other classes reach the popup through this static; the last instance to wake replaces
        // any earlier one.
        inst = this;
        _windowRT = window.GetComponent<RectTransform>();
        _originalParent = transform.parent as RectTransform;
        _originalAnchorMin = _windowRT.anchorMin;
        _originalAnchorMax = _windowRT.anchorMax;
        // Saved so RestoreWindowAfterOverride can undo the stretch that PlaceWindow applies under
        // a parent override.
        _originalSideDelta = _windowRT.sizeDelta;
    }

    private void OnEnable()
    {
        EventSystemSelectController.OnChangedSelect += CheckSelectedGameObject;
    }

    // Update is called once per frame
    private void Update()
    {
        if (waiting)
        {
            // fast skips the configured wait. The frame that ends waiting returns without fading,
            // so the fade starts on the next frame.
            if (fast || Time.unscaledTime - timeStartWait >= time2wait)
            {
                waiting = false;
                showing = true;
                timeStartShowing = Time.unscaledTime;
            }

            return;
        }

        if (showing)
        {
            // Placement waits until showing so the window already has its final size from
            // AdjustWindowForText when its corners are read. PlaceWindow also restarts
            // timeStartShowing.
            if (!placed) PlaceWindow(lastChallenger);

            // Alpha grows linearly: 0.1 s after placement it is 0.4, and from 0.25 s on it is
            // pinned to 1 and the fade ends.
            var alphaValue = (Time.unscaledTime - timeStartShowing) / time2show;

            if (alphaValue < 1f)
                window.canvas.alpha = alphaValue;
            else
            {
                window.canvas.alpha = 1f;
                showing = false;
            }
        }
    }

    public void Show(ICanShowPopup item)
    {
        ResetWindow();
        FillWindow(item);

        // An empty header schedules nothing, and the window stays at the zero alpha set by
        // ResetWindow.
        if (filled)
        {
            waiting = true;
            lastChallenger = item;
            time2wait = GlobalSettingsController.settings.guiSettingsData.popupWindowWaitTime;
            timeStartWait = Time.unscaledTime;
        }
    }


    public void ShowFast(ICanShowPopup item)
    {
        Show(item);
        // fast is set after Show because Show's ResetWindow clears it.
        fast = true;
    }

    public void ShowViewportNormal(ICanShowPopup item)
    {
        Show(item);
    }

    public void ShowFastViewportNormal(ICanShowPopup item)
    {
        Show(item);
        fast = true;
    }

    public void Hide(ICanShowPopup item = null)
    {
        if (_parentOverride)
        {
            _parentOverride = null;
            // The stretch is undone only when an override was active; later placements use the
            // original parent again.
            RestoreWindowAfterOverride();
        }
        ResetWindow();
    }

    /// <summary>
    /// Takes effect at the next PlaceWindow and persists across Show calls until Hide clears it.
    /// </summary>
    public void OverrideParent(RectTransform parentOverride)
    {
        _parentOverride = parentOverride;
    }

    private void CheckSelectedGameObject(GameObject selectedObject)
    {
        if (selectedObject == lastGO) return;
        lastGO = selectedObject;
    }

    private void FillWindow(ICanShowPopup item)
    {
        tempTextHeader = item.HeaderText;
        filled = !string.IsNullOrEmpty(tempTextHeader);
        if (!filled) return;

        // Without item data, the slot's own name is shown in white, and the empty-slot layout
        // hides the usage, stats and icon.
        if (item.Data != null)
            FillWindowForItem(item);
        else
        {
            window.header.text = "<color=white>" + item.HeaderText + "</color>";
            window.description.text = item.DescriptionText;
            window.ToggleInfoForEmptySlot();
        }

        window.AdjustWindowForText();
    }

    private void FillWindowForItem(ICanShowPopup slotItem)
    {
        var item = slotItem.Data;
        //Цвет шрифта по редкости
        var newlineRarityColor = ColorHelper.Rarity2ColorName(item.rarity);
        // The header is wrapped in a rich-text color tag named after the item's rarity.
        window.header.text = $"<color={newlineRarityColor}>{slotItem.HeaderText}</color>";
        window.description.text = slotItem.DescriptionText;
        window.icon.sprite = item.icon;

        if (item is IEquippable equipable)
        {
            window.usage.text = window.UsageTitle + " \n";

            // Each CharacterType flag set in the item's mask is appended, separated by spaces, on
            // the line after the usage title.
            foreach (CharacterType type in System.Enum.GetValues(typeof(CharacterType)))
                if (item.charactersMask.HasFlag(type))
                    window.usage.text += LocalizationManager.GetLocalizedCharacterType(type) + " ";

            window.stats.text = $"{window.StatsTitle}\n{equipable.EffectsDescription}";
            window.ToggleInfoForStatsItem();
        }
        else
        {
            window.ToggleInfoForRegularItem();
        }
    }

    //Положение всплывающего окна
    private void PlaceWindow(ICanShowPopup item)
    {
        if (_parentOverride)
        {
            // Zero anchors-to-one with zero size delta and position makes the window fill the
            // override rect exactly.
            _windowRT.SetParent(_parentOverride);
            //Override size and pos
            _windowRT.anchorMin = Vector2.zero;
            _windowRT.anchorMax = Vector2.one;
            _windowRT.sizeDelta = Vector2.zero;
            _windowRT.anchoredPosition = Vector2.zero;
        }
        else
        {
            window.transform.SetParent(_originalParent); //Делаем родителем главный холст
            window.transform.position = NormalizedPos2WindowPos(item); //Ставим окно на в соответ с положением
        }

        window.transform.localScale = Vector3.one; //нормируем локальные размеры окна, 
        placed = true;
        // Restarting the timer here means the fade counts from placement rather than from the end
        // of the wait.
        timeStartShowing = Time.unscaledTime;
    }

    //Сбрасываем состояние 
    private void ResetWindow()
    {
        window.canvas.alpha = 0f;
        waiting = false;
        showing = false;
        filled = false;
        placed = false;
        fast = false;
    }


    //нормализованный вектор нажатия на объект переводим в позицию окна всплывающего
    private Vector3 NormalizedPos2WindowPos(ICanShowPopup item)
    {
        // The item's screen quadrant picks which of its corners (bottom-left, top-left, top-right,
        // bottom-right from GetWorldCorners) anchors the popup. The popup's own width and height
        // shift it so that, with a bottom-left pivot, it opens toward the screen centre.
        var normalizedViewPort = (Vector2) Camera.main.ScreenToViewportPoint(item.GameObject.transform.position);
        var corners = item.WorldCorners;
        
        window.rectTransform.GetWorldCorners(popupCorners);
        var yOffset = popupCorners[1].y - popupCorners[0].y;
        var xOffset = popupCorners[3].x - popupCorners[1].x;

        // For the left half the popup is left-aligned with the item. It sits above the item in the
        // lower half and below it in the upper half.
        if (normalizedViewPort.x < 0.5f)
        {
            if (normalizedViewPort.y < 0.5f)
                return new Vector3(
                    corners[1].x,
                    corners[1].y + gap,
                    corners[1].z);
            return new Vector3(
                corners[0].x,
                corners[0].y - yOffset - gap,
                corners[0].z);
        }

        // For the right half, subtracting the popup width right-aligns it with the item's right
        // edge.
        if (normalizedViewPort.y < 0.5f)
            return new Vector3(
                corners[2].x - xOffset,
                corners[2].y + gap,
                corners[2].z);
        return new Vector3(
            corners[3].x - xOffset,
            corners[3].y - yOffset - gap,
            corners[3].z);
    }

    /// <summary>
    /// Wraps text at charLimit (15). In strings longer than 15, each space becomes a newline. A run
    /// of 15 non-space characters gets "-\n" before the next character unless that character is the
    /// last. For example, "abcdefghijklmnopq" becomes "abcdefghijklmno-\npq", while a 16-letter
    /// word stays unbroken.
    /// </summary>
    private string HandleString(string s)
    {
        var outString = string.Empty;
        var counter = 0;
        for (var i = 0; i < s.Length; i++)
        {
            if (s[i] == space && s.Length > charLimit)
            {
                outString += "\n";
                counter = 0;
            }
            else
            {
                if (counter >= charLimit && i < s.Length - 1)
                {
                    outString += "-\n";
                    counter = 0;
                }

                outString += s[i];
                counter++;
            }
        }

        return outString;
    }

    private void RestoreWindowAfterOverride()
    {
        _windowRT.SetParent(_originalParent);
        _windowRT.anchorMin = _originalAnchorMin;
        _windowRT.anchorMax = _originalAnchorMax;
        _windowRT.sizeDelta = _originalSideDelta;
    }
}
