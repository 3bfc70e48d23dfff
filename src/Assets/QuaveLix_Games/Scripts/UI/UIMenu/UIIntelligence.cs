/*
 * Shows the perk screen with the current player's intelligence amount. Init maps Back to Close,
 * collects perk items from the grids' children, adds each item and its learn button to navigation,
 * initialises them and subscribes to the player's intelligence changes. When PlayerManager reports
 * a new player, the subscription moves to it. OnShow pauses gameplay and enables screen input;
 * Close returns to the battle screen.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIIntelligenceScreen : UIScreenTemplate
{
    /// <summary>
    /// Static events raised from OnShow and Close.
    /// </summary>
    public static System.Action OnCloseWindow;
    public static System.Action OnShowWindow;

    public RectTransform content;
    public RectTransform root;

    public RectTransform[] perkGrids;

    public UIScreenDescriptionInpuKey close;
    public UIScreenDescriptionInpuKey select;

    public GameObject[] buttons;
    public UIPerkScreenItem screenItemPrefab;
    public UIText intelligenceAmountText;

    private List<UIPerkScreenItem> _perksItems = new List<UIPerkScreenItem>();

    private UnitPlayer _currentPlayer;

    public override void Init()
    {
        base.Init();


        InitInputActions(
        new UIScreenInputAction[]{
            new UIScreenInputAction(Close, InterfaceActionKey.Back)
        });

        InitDescriptionKey(new UIScreenDescriptionInpuKey[] { close, select });
        isControlInput = true;

        _currentPlayer = PlayerManager.instancePlayer;
        PlayerManager.OnPlayerChanged += PlayerManager_OnPlayerChanged;

        // FillPerksList must run first, since InitButtons and InitScreenItems iterate _perksItems.
        FillPerksList();
        InitButtons();
        InitScreenItems();
        Subscribe(_currentPlayer);
    }

   

    public void Close()
    {
        DisableInput();
        OnCloseWindow?.Invoke();
        GameplayUIManager.Inst.Show(UIScreenName.Battle);
    }

    /// <summary>
    /// Resets every collected perk item's level.
    /// </summary>
    public void OnButtonClick_ResetAllStats()
    {
        foreach (var item in _perksItems)
        {
           item.ResetPerkLevel();
        }
    }

    protected override void OnShow(UIScreenArgs screenArgs = null)
    {
        GamePlayStateManager.Inst.SetPause(true);
        GamePlayStateManager.Inst.DisableInput();

        GlobalInputManager.SetActiveCursor(CursorType.UI);
        EnableInput();
        UISoundsManager.Instance.PlayUISound(Sounds.UISoundClipType.UIScreen);

        OnShowWindow?.Invoke();
    }

    private void OnDestroy()
    {
        Unsubscribe(_currentPlayer);
        PlayerManager.OnPlayerChanged -= PlayerManager_OnPlayerChanged;
    }

    private void InitButtons()
    {
        // Appends to the existing navigation list; each perk adds two entries, the item and its
        // learn button.
        navigation.buttons.AddRange(buttons);

        foreach (var item in _perksItems)
        {
            navigation.buttons.Add(item.gameObject);
            navigation.buttons.Add(item.learnButton.gameObject);
        }
    }

    private void InitScreenItems()
    {
        foreach (var item in _perksItems)
        {
            item.Init();
        }
    }

    private void Subscribe(UnitPlayer currentPlayer)
    {
        var resources = currentPlayer.resources;
        // The text is set at once, then kept current by OnChangeIntelligence.
        intelligenceAmountText.text = resources.Intelligence.ToString();

        // Removing before adding keeps one subscription if Subscribe runs twice for the same
        // resources.
        resources.OnChangeIntelligence -= OnChangeIntelligence;
        resources.OnChangeIntelligence += OnChangeIntelligence;
    }

    private void Unsubscribe(UnitPlayer currentPlayer)
    {
        currentPlayer.resources.OnChangeIntelligence -= OnChangeIntelligence;
    }

    /// <summary>
    /// Unsubscribes from the old player before switching, so only the current player's changes
    /// update the text.
    /// </summary>
    private void PlayerManager_OnPlayerChanged()
    {
        Unsubscribe(_currentPlayer);

        _currentPlayer = PlayerManager.instancePlayer;

        Subscribe(_currentPlayer);
    }

    private void OnChangeIntelligence(int newAmount)
    {
        intelligenceAmountText.text = newAmount.ToString();
    }

    private void FillPerksList()
    {
        foreach (var perkGrid in perkGrids)
        {
            // Only direct children are scanned, in grid order then child order.
            for (int i = 0; i < perkGrid.childCount; i++)
            {
                _perksItems.Add(perkGrid.GetChild(i).GetComponent<UIPerkScreenItem>());
            }
        }
    }
}
