/*
 * Lists one item per rebindable player action under content and rebinds an action through the
 * InControl listen options of the shared action set. Init ties Back to Exit and Addition to
 * ResetToDefault and builds the items once; OnShow refreshes the keys they show. OnRebindItem
 * starts one action listening, and rebindingItem is the state that Exit, OnHide and ResetToDefault
 * check so they stop listening first. Each added binding and each reset refreshes every item and
 * writes the whole action set into the global settings file.
 */
using System.Collections.Generic;
using InControl;
using UnityEngine;

/// <summary>
/// Key bindings window of the options: one OptionInputItem per player action; clicking an item waits for the new
/// key of the action. Bindings are saved in the global settings (GlobalSettingsData.keyBindings).
/// </summary>
public class UIInputOptionWindow : UIScreenTemplate
{
    public OptionInputItem itemPrefab;
    public RectTransform content;

    public UIScreenDescriptionInpuKey closeDescription;
    public UIScreenDescriptionInpuKey resetDescription;

    /// <summary>
    /// Built once: BuildItems returns early when this list is not empty, so the Init that runs on
    /// every ShowInputOptions adds no duplicate items or navigation buttons.
    /// </summary>
    private readonly List<OptionInputItem> items = new List<OptionInputItem>();
    /// <summary>
    /// The item whose action is listening for a key, null when none; StopRebinding and the
    /// OnBindingEnded callback both clear it.
    /// </summary>
    private OptionInputItem rebindingItem;

    public void ShowInputOptions()
    {
        Init();
        UIScreenManager.Instance.ShowBranchScreen(this, false);
    }

    public override void Init()
    {
        base.Init();
        InitInputActions(new UIScreenInputAction(Exit, InterfaceActionKey.Back),
                         new UIScreenInputAction(ResetToDefault, InterfaceActionKey.Addition));
        InitDescriptionKey(closeDescription, resetDescription);
        BuildItems();
    }

    protected override void OnShow(UIScreenArgs screenArgs = null)
    {
        foreach (var item in items)
        {
            item.UpdateViewKey();
        }
    }

    /// <summary>
    /// Hiding the window while an action listens stops the listening, so no key is taken after the
    /// window is gone.
    /// </summary>
    protected override void OnHide(bool isHideView = true)
    {
        StopRebinding();
    }

    private void BuildItems()
    {
        var actions = GlobalInputManager.PlayerActions;
        if (actions == null || items.Count > 0 || itemPrefab == null)
        {
            return;
        }

        foreach (var action in actions.Actions)
        {
            if (actions.IsActionIgnoredBinding(action))
            {
                // fixed keys (menu, left click, scroll): not rebound here
                continue;
            }
            // Items go under content when it is set, otherwise under the window itself.
            var item = Instantiate(itemPrefab, content != null ? content : transform);
            item.gameObject.SetActive(true);
            item.Init(this, action);
            items.Add(item);
            navigation.AddButton(item.gameObject);
        }
    }

    /// <summary> Waits for the new key of the item's action </summary>
    public void OnRebindItem(OptionInputItem item)
    {
        var set = GlobalInputManager.PlayerActions;
        if (set == null || item == null)
        {
            return;
        }

        // Only one action listens at a time: the one before stops first.
        StopRebinding();
        rebindingItem = item;

        // ListenOptions belong to the action set, so these settings and callbacks are set again on
        // each rebind for the new item.
        var options = set.ListenOptions;
        options.IncludeMouseButtons = true;
        // The new key takes the place of the action's first keyboard or mouse binding;
        // GetKeyboardBinding gives null when the action has none.
        options.ReplaceBinding = GetKeyboardBinding(item.getAction);
        options.OnBindingAdded = (action, binding) => OnBindingChanged();
        // Listening has ended, with or without a new binding, so Exit no longer treats Back as
        // cancelling.
        options.OnBindingEnded = action => rebindingItem = null;

        item.getAction.ListenForBinding();
    }

    public void ResetToDefault()
    {
        StopRebinding();
        var set = GlobalInputManager.PlayerActions;
        if (set == null)
        {
            return;
        }
        // Reset covers every action in the set; OnBindingChanged then shows and saves the result.
        set.Reset();
        OnBindingChanged();
    }

    public void Exit()
    {
        if (rebindingItem != null)
        {
            // Back stops waiting for a key first
            StopRebinding();
            return;
        }

        UIScreenManager.Instance.HideBranchScreen(this);
        UIScreenManager.Instance.Show(UIScreenName.GameOptions);
    }

    private void OnBindingChanged()
    {
        foreach (var item in items)
        {
            item.UpdateViewKey();
        }

        // The whole action set is saved into the settings and written at once, so each change is
        // kept.
        GlobalSettingsController.settings.keyBindings = GlobalInputManager.PlayerActions.Save();
        SaveSystem.SaveGlobalSettings(GlobalSettingsController.settings);
    }

    private void StopRebinding()
    {
        if (rebindingItem != null)
        {
            rebindingItem.getAction.StopListeningForBinding();
            rebindingItem = null;
        }
    }

    /// <summary>
    /// Only the first keyboard or mouse binding is found; bindings of other sources are never
    /// returned.
    /// </summary>
    private static BindingSource GetKeyboardBinding(PlayerAction action)
    {
        foreach (var binding in action.Bindings)
        {
            if (binding.BindingSourceType == BindingSourceType.KeyBindingSource
                || binding.BindingSourceType == BindingSourceType.MouseBindingSource)
            {
                return binding;
            }
        }
        return null;
    }
}
