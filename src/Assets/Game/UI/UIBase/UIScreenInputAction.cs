using System;
using Control;

/// <summary>
/// An interface key handled by a screen while its input is enabled: the action runs when the key
/// (InterfaceActionsKeys) is pressed and the action is active.
/// </summary>
public class UIScreenInputAction
{
    public bool isActive = true;

    public InterfaceActionKey Key { get; private set; }

    private readonly Action action;
    private bool isSubscribed;

    public UIScreenInputAction(Action action, InterfaceActionKey key)
    {
        this.action = action;
        Key = key;
    }

    public void Subscribe()
    {
        if (isSubscribed) return;
        isSubscribed = true;
        InterfaceActionsKeys.SubscribeAction(Call, Key, true);
    }

    public void Unsubscribe()
    {
        if (!isSubscribed) return;
        isSubscribed = false;
        InterfaceActionsKeys.SubscribeAction(Call, Key, false);
    }

    private void Call()
    {
        // a screen can be unsubscribed while the key event is being dispatched
        if (!isSubscribed || !isActive) return;

        // the screen was destroyed with its scene while still listening
        if (action != null && action.Target is UnityEngine.Object owner && owner == null)
        {
            Unsubscribe();
            return;
        }

        action?.Invoke();
    }
}
