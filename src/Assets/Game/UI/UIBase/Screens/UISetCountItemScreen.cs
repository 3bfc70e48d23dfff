/*
 * Shows a reusable screen for choosing how many items of a slot's stack to use, then reports the
 * choice through the caller's callback. ShowSeterCountItem builds the screen from a prefab once
 * and passes the args to UIScreenManager. OnShow receives those args, fills the labels, sets the
 * slider range to the stack size and subscribes to directional input, which OnHide removes. The
 * chosen count lives in currentAmountItem, which only SetValue changes. OnClickYes and OnClickNo
 * close the screen before calling back with that count or with zero.
 */
using Localization;
using UnityEngine;
using UnityEngine.UI;
using InventorySystem;


public class UISetCountItemArgs : UIScreenArgs
{
    public Slot slot;
    public System.Action<Slot, int> Callback;
}

public class UISetCountItemScreen : UIScreenTemplate
{
    public UIText nameItem;

    public UIText amountView;
    public UIText currentAmountView;

    public Slider slider;

    UISetCountItemArgs currentContent;

    private static UISetCountItemScreen currentInstance;

    public UIScreenDescriptionInpuKey ok;
    public UIScreenDescriptionInpuKey close;

    public static void ShowSeterCountItem(bool isHideOldView, UISetCountItemArgs screenArgs)
    {
        if (currentInstance == null)
        {
            // The screen is created only when none exists and is then kept in currentInstance, so
            // later calls reuse the same object and Init runs once.
            GameObject loadObj = Instantiate(Resources.Load<GameObject>("UI/Universal/UISetCountItemScreen"));
            loadObj.transform.SetSiblingIndex(1);
            currentInstance = loadObj.GetComponent<UISetCountItemScreen>();
            currentInstance.Init();
        }

        UIScreenManager.Instance.ShowBranchScreen(currentInstance, isHideOldView, screenArgs);
    }

    public override void Init()
    {
        base.Init();
        InitDescriptionKey(ok, close);
        InitInputActions
        (
            new UIScreenInputAction(OnClickYes, default(InterfaceActionKey)),
            new UIScreenInputAction(OnClickNo, InterfaceActionKey.Back)
        );
    }

    int currentAmountItem;

    protected override void OnShow(UIScreenArgs screenArgs = null)
    {
        currentContent = screenArgs as UISetCountItemArgs;
        if (currentContent == null)
        {
            Debug.LogError("ERROR : not set arguments");
            return;
        }

        // Returning here leaves the labels and slider from the previous showing and skips the
        // OnMove subscription.
        if (currentContent.slot.Item == null || currentContent.slot.Item.data == null)
            return;

        ItemData data = currentContent.slot.Item.data;
        nameItem.SetText(LocalizationManager.GetText(data.nameId));

        currentAmountItem = currentContent.slot.Item.amount;
        amountView.SetText(currentAmountItem.ToString());
        currentAmountView.SetText(currentAmountItem.ToString());
        // The slider spans 0 to the stack size and starts full, so confirming at once returns the
        // whole stack; e.g. a stack of 5 gives range 0..5 at 5.
        slider.maxValue = currentAmountItem;
        slider.value = slider.maxValue;

        GlobalInputManager.InterfaceActions.OnMove += OnMove;
    }

    /// <summary>
    /// Moves the slider one step from currentAmountItem and keeps it between 0 and the slider
    /// maximum; currentAmountItem itself changes only when SetValue runs.
    /// </summary>
    private void OnMove(Direction4 move)
    {
        if (move == Direction4.Left)
        {
            if (currentAmountItem > 0)
            {
                slider.value = currentAmountItem - 1;
            }
        }
        else if (move == Direction4.Right)
        {
            if (currentAmountItem < (int)slider.maxValue)
            {
                slider.value = currentAmountItem + 1;
            }
        }
    }

    protected override void OnHide(bool isHideView = true)
    {
        GlobalInputManager.InterfaceActions.OnMove -= OnMove;
    }

    /// <summary>
    /// Truncates the float slider value to an int and updates only currentAmountView, so amountView
    /// keeps showing the full stack; e.g. 3.7 becomes 3.
    /// </summary>
    public void SetValue(float value)
    {
        if ((int)value == currentAmountItem)
            return;
        
        currentAmountItem = (int)value;
        currentAmountView.SetText(currentAmountItem.ToString());
    }

    public void OnClickYes()
    {
        CloseScreen();
        if (currentContent != null)
        {
            currentContent.Callback.Invoke(currentContent.slot, currentAmountItem);
        }
    }

    /// <summary>
    /// Cancelling reports a count of 0 for the slot.
    /// </summary>
    public void OnClickNo()
    {
        CloseScreen();
        if (currentContent != null)
        {
            currentContent.Callback.Invoke(currentContent.slot, 0);
        }
    }

    void CloseScreen()
    {
        UIScreenManager.Instance.HideBranchScreen(this);
    }
}
