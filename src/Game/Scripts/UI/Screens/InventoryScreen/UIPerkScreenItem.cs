/*
 * Shows one perk entry: its icon, name, description, level and upgrade cost. The player unlocks
 * the perk with an item from the bag and upgrades it by spending intelligence. It implements the
 * description popup interface, so selecting or hovering the entry shows a popup. Init must be
 * called before use; it caches the rect transform, canvas, player and perks save data, fills the
 * view and subscribes to events. A perk counts as unlocked when the save data has a level for its
 * stat. Level changes reach UpdatePerkUIInfo through OnPerkLevelChanged, and the upgrade button is
 * re-evaluated on intelligence changes and when the intelligence window opens.
 */
using InventorySystem;
using Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIPerkScreenItem : UIButton, ICanShowPopup
{
    #region Definitions
    
    public GameObject gObjBeforeLearn;
    public GameObject gObjAfterLearn;
    
    public PerkData perkData;
    public UIButton learnButton;
    
    public UIText nameTxt;
    public UIText descriptionTxt;
    
    public UIText lvlTxt;
    public UIText costTxt;
    
    public Image highlightImg;
    public Image selectImg;
    public Image iconImg;
    public Image costBgImg;
    public Image lvlFillImage;
    
    public Color costDefaultColor;
    public Color costInsufficientColor;
    

    private const int DefaultLevelUpgradeValue = 1;
    
    private PlayerResources PlayerRes
    {
        get { return _currentPlayer.resources; }

    }

    /// <summary>
    /// All three must hold: the perk has a level, intelligence covers the cost, and the level is
    /// below the maximum. For example, with intelligence 10, cost 5, level 2 and max 3 it is true;
    /// at level 3 it is false.
    /// </summary>
    private bool IsAbleToUpgrade
    {
        get
        {
            return _perksSaveData.TryGetPerkLevel(perkData.stat, out int level)
                && PlayerRes.Intelligence >= perkData.upgradeCost
                && level < perkData.maxPerkLevel;
        }
    }

    /// <summary>
    /// Reused on every WorldCorners call, so callers receive the same array and should copy it if
    /// they keep it.
    /// </summary>
    private Vector3[] _corners = new Vector3[4];
    private PerksSaveData _perksSaveData;

    private RectTransform _rTransform;

    private UnitPlayer _currentPlayer;

    private bool _isUnlocked;

    public UnityEngine.UI.Selectable Selectable => this;
    public GameObject GameObject => gameObject;
    public Transform ParentTransform { get; private set; }

    public ItemData Data
    {
        // Always null; a perk entry carries no item data.
        get { return null; }
    }

    public Vector3[] WorldCorners
    {
        get
        {
            _rTransform.GetWorldCorners(_corners);
            return _corners;
        }
    }

    public string HeaderText
    {
        get { return LocalizationManager.GetText(perkData.nameLocID); }
    }
    
    public string DescriptionText
    {
        // Locked perks show a separate description text.
        get { return LocalizationManager.GetText(_isUnlocked ? perkData.descriptionLocID : perkData.descriptionLocIDIfLocked); }
    }
    #endregion

    #region EventHandlers
    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        ToggleImagesAsSelected();
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        ToggleImagesAsSelected();
        UISlotDescriptionPopupManager.inst.ShowFast(this);
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        ToggleImagesAsDeselected();
        
        UISlotDescriptionPopupManager.inst.Hide(this);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        ToggleImagesAsDeselected();
        // Clears the selection only when the EventSystem is not already changing selection, which
        // avoids a nested selection change.
        if(!EventSystem.current.alreadySelecting)
            EventSystem.current.SetSelectedGameObject(null);
        UISlotDescriptionPopupManager.inst.Hide(this);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        ToggleImagesAsHighlighted();
        UISlotDescriptionPopupManager.inst.ShowFast(this);
    }
    
    #endregion

    #region ToggleImagesState
    private void ToggleImagesAsSelected()
    {
        highlightImg.enabled = false;
        selectImg.enabled = true;
    }

    private void ToggleImagesAsDeselected()
    {
        highlightImg.enabled = false;
        selectImg.enabled = false;
    }

    
    
    private void ToggleImagesAsHighlighted()
    {
        highlightImg.enabled = true;
        selectImg.enabled = false;
    }
    
    #endregion

    #region Upgrade Logic

    private void ToggleUpgradeButtonState()
    {
        ToggleUpgradeButtonState(IsAbleToUpgrade);
    }
    
    /// <summary>
    /// Matches the int signature of OnChangeIntelligence. The value is ignored, and the state is
    /// recomputed from IsAbleToUpgrade.
    /// </summary>
    private void ToggleUpgradeButtonState(int a)
    {
        ToggleUpgradeButtonState(IsAbleToUpgrade);
    }
    
    private void ToggleUpgradeButtonState(bool interactable)
    {
        if (interactable)
        {
            costBgImg.color = costDefaultColor;
            learnButton.interactable = true;
            
            return;
        }
        
        costBgImg.color = costInsufficientColor;
        learnButton.interactable = false;
    }

    #endregion
    
    
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Subscriptions are made only at runtime through Init, so outside play mode there is
        // nothing to unsubscribe.
        if (!Application.isPlaying)
            return;
        
        Unsubscribe();
    }
    #region View

    public void Init()
    {
        _rTransform = GetComponent<RectTransform>();
        ParentTransform = GetComponentInParent<Canvas>().transform;
        _currentPlayer = PlayerManager.instancePlayer;
        _perksSaveData = PlayerProfileController.Profile.perksSaveData;

        iconImg.sprite = perkData.icon;

        nameTxt.text = HeaderText;

        // A stored level for the stat is what marks the perk as unlocked.
        _isUnlocked = _perksSaveData.TryGetPerkLevel(perkData.stat, out int unlockableValue);
        descriptionTxt.text = DescriptionText;
        // Locked perks keep their prefab view until TryToUnlockPerk succeeds.
        if (_isUnlocked)
        {
            ToggleUnlockedState(perkUnlocked: true);
            UpdatePerkUIInfo(perkData.stat, unlockableValue);
            ToggleUpgradeButtonState();
        }

        Subscribe();
    }

    #endregion
    
    #region UI EventHandlers


    /// <summary>
    /// Does not check IsAbleToUpgrade; it relies on the button being non-interactable when the
    /// upgrade is not allowed. The level increase raises OnPerkLevelChanged, which refreshes the
    /// level text and fill.
    /// </summary>
    public void OnButtonClick_UpgradeStat()
    {
        _perksSaveData.IncreasePerkLevelBy(perkData.stat, DefaultLevelUpgradeValue);

        PlayerRes.Intelligence -= perkData.upgradeCost;
        GamePlayStateManager.Inst.SaveInventoryAndStorage();

        ToggleUpgradeButtonState();
    }

    public void ResetPerkLevel()
    {
        // Sets the level to 0 but keeps the perk unlocked, since a level still exists for its
        // stat.
        _perksSaveData.SetPerkLevel(perkData.stat, 0);
    }

    #endregion

    public void UpdatePerkUIInfo(UnitStat stat, float levelValue)
    {
        if (perkData.stat != stat)
            return;
        
        // For example, level 2 shows "2 LVL".
        lvlTxt.text = string.Format("{0} LVL", levelValue);
        costTxt.text = string.Format("{0}", perkData.upgradeCost);

        // levelValue is a float, so this is fractional division: level 2 with a max of 4 fills
        // half the bar.
        lvlFillImage.fillAmount = levelValue / perkData.maxPerkLevel;
    }

    public void TryToUnlockPerk()
    {
        var inventory = PlayerInventoryManager.GetCurrentPlayerInventory(true);

        // A perk with no unlock item passes a null id to ContainItem.
        if (!inventory.Bag.ContainItem(perkData.unlockItem?.Id))
            return;

        _isUnlocked = true;
        descriptionTxt.text = DescriptionText;

        // Stores a level only when the perk has none, so an existing level is kept.
        if (!_perksSaveData.TryGetPerkLevel(perkData.stat, out int unlockableValue))
            _perksSaveData.SetPerkLevel(perkData.stat, unlockableValue);
            
        UpdatePerkUIInfo(perkData.stat, unlockableValue);
        ToggleUnlockedState(perkUnlocked: true);
        ToggleUpgradeButtonState();
        
        // Removes one unlock item after the view is updated.
        InventoryUtility.TryRemoveItemAmount(perkData.unlockItem.Id, 1, inventory.Bag);
    }

    /// <summary>
    /// Toggles between Unlock/Upgrade views.
    /// </summary>
    private void ToggleUnlockedState(bool perkUnlocked)
    {
        gObjBeforeLearn.SetActive(!perkUnlocked);
        gObjAfterLearn.SetActive(perkUnlocked);
    }

    private void Subscribe()
    {
        _perksSaveData.OnPerkLevelChanged += UpdatePerkUIInfo;
        PlayerRes.OnChangeIntelligence += ToggleUpgradeButtonState;
        // Re-evaluates the button each time the intelligence window opens.
        UIIntelligenceScreen.OnShowWindow += ToggleUpgradeButtonState;
        PlayerManager.OnPlayerChanged += PlayerManager_OnPlayerChanged;
    }
    
    private void Unsubscribe()
    {
        _perksSaveData.OnPerkLevelChanged  -= UpdatePerkUIInfo;
        PlayerRes.OnChangeIntelligence -= ToggleUpgradeButtonState;
        UIIntelligenceScreen.OnShowWindow -= ToggleUpgradeButtonState;
        PlayerManager.OnPlayerChanged -= PlayerManager_OnPlayerChanged;
    }

    /// <summary>
    /// Moves the intelligence subscription to the new player, so Unsubscribe later detaches from
    /// that player's resources.
    /// </summary>
    private void PlayerManager_OnPlayerChanged()
    {
        PlayerRes.OnChangeIntelligence -= ToggleUpgradeButtonState;
        _currentPlayer = PlayerManager.instancePlayer;
        PlayerRes.OnChangeIntelligence += ToggleUpgradeButtonState;
    }
}
