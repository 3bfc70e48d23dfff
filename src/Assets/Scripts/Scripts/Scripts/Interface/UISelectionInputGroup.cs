/*
 * Provides keyboard and gamepad navigation over a list of button GameObjects. EnableGroup copies
 * the list into a NavigationList, selects a starting button and subscribes to move, number-key,
 * click and selection-change events, and DisableGroup removes those subscriptions, so the two are
 * called in pairs. Moves ask the NavigationList for the neighbour in a direction and select it.
 * Selections made elsewhere, such as with the mouse, are adopted when they land on a listed
 * button, and the static isWork flag is shared by every group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UISelectionInputGroup :MonoBehaviour
{
    public DesciptionKey chooseEnter = new DesciptionKey(ActionDescriptionInputType.Action2, KeyCode.Return, 0);
    public DesciptionKey chooseSpace = new DesciptionKey(ActionDescriptionInputType.Addition, KeyCode.Return, 0);
    public DesciptionKey chooseE = new DesciptionKey(ActionDescriptionInputType.Action1, KeyCode.Return, 0);
    public List<GameObject> buttons;
    public bool isInputNumberKey;

    private NavigationList navigationList;
    public Selectable currentSelectable {get; private set;}

    public bool isEnter;
    public bool isSpace;
    public bool isE;

    /// <summary>
    /// Static: setting it false stops InputMove and MoveToNearest in every group until some group's
    /// EnableGroup sets it back to true.
    /// </summary>
    public static bool isWork = true;

    public event Action<Selectable> OnSelectItem;

    /// <summary>
    /// Replaces the list only; a navigation list that is already built keeps its old connections
    /// until EnableGroup runs again.
    /// </summary>
    public void InitSelectGroup(Selectable[] buttons)
    {
        this.buttons = new List<GameObject>();
        for (int i=0; i< buttons.Length; i++)
        {
            this.buttons.Add(buttons[i].gameObject);
        }
    }

    /// <summary>
    /// Keeps the list and any live navigation list in step; null and duplicate buttons are ignored.
    /// </summary>
    public void AddButton(GameObject button)
    {
        if (buttons == null) buttons = new List<GameObject>();
        if (button == null || buttons.Contains(button)) return;
        buttons.Add(button);
        if (navigationList != null && !navigationList.connections.Contains(button))
        {
            navigationList.connections.Add(button);
        }
    }

    /// <summary>
    /// Removing the current button clears currentSelectable, which disables InputMove and
    /// MoveToNearest until something is selected again.
    /// </summary>
    public void RemoveButton(GameObject button)
    {
        if (buttons != null) buttons.Remove(button);
        if (navigationList != null) navigationList.connections.Remove(button);
        if (currentSelectable != null && currentSelectable.gameObject == button)
        {
            currentSelectable = null;
        }
    }

    public void EnableGroup(GameObject firstSelectObject = null)
    {
        isWork = true;
        if (buttons == null || buttons.Count <= 0) return;
        navigationList = new NavigationList(30f, 60f);
        // This is a copy, so later edits to buttons reach it only through AddButton and
        // RemoveButton.
        navigationList.connections = new List<GameObject>(buttons);
        //auto select first object
        var isSet = false;
        foreach (var button in buttons)
        {
            // With no requested object this takes the first active button; otherwise it takes only
            // the requested one, and only if it is active.
            if (button.activeInHierarchy &&
                (firstSelectObject == null || (button.activeInHierarchy && button == firstSelectObject)))
            {
                currentSelectable = button.GetComponent<Selectable>();
                currentSelectable.Select();
                isSet = true;
                break;
            }
        }

        // Fallback for when the requested object is missing or inactive; if no button is active,
        // currentSelectable keeps its previous value.
        if (!isSet)
        {
            foreach (var button in buttons)
            {
                if (button.activeInHierarchy) 
                {
                    currentSelectable = button.GetComponent<Selectable>();
                    currentSelectable.Select();
                    break;
                }
            }
        }
        if (isInputNumberKey)
        {
            GlobalInputManager.InterfaceActions.OnNumberKey += InputKeyNumber;
        }

        // Removing before adding keeps a single subscription when EnableGroup is called
        // repeatedly.
        GlobalInputManager.InterfaceActions.OnMove -= InputMove;
        GlobalInputManager.InterfaceActions.OnMove += InputMove;

        SubscribeInputClick();

        EventSystemSelectController.OnChangedSelect += CheckSelectElement;
    }

    public void DisableGroup(bool isUnselectCurrentElement = true)
    {
        if (isInputNumberKey)
        {
            GlobalInputManager.InterfaceActions.OnNumberKey -= InputKeyNumber;
        }
        GlobalInputManager.InterfaceActions.OnMove -= InputMove;
        if (currentSelectable != null && EventSystem.current != null && isUnselectCurrentElement)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }

        UnsubscribeInputClick();

        EventSystemSelectController.OnChangedSelect -= CheckSelectElement;
    }

    #region input action
    /// <summary>
    /// Each direction maps to an angle for the navigation list: right 0, up 90, left 180, down 270
    /// degrees.
    /// </summary>
    private void InputMove(Direction4 direction)
    {
        GameObject result_left = null;

        if (!isWork) return;

        if (currentSelectable == null) return;

        switch (direction)
        {
            case Direction4.Down:   
                result_left = navigationList.GetConnectionObject(currentSelectable.gameObject, 270f);
                break;
            case Direction4.Up: 
                result_left = navigationList.GetConnectionObject(currentSelectable.gameObject, 090f);
                break;
            case Direction4.Left:
                result_left = navigationList.GetConnectionObject(currentSelectable.gameObject, 180f);
                break;
            case Direction4.Right:
                result_left = navigationList.GetConnectionObject(currentSelectable.gameObject, 000f);
                break;
        }
 
        if (result_left == null)
        {
            return;
        }

        // OnSelectItem fires only from navigation moves, not from EnableGroup or from selections
        // adopted through CheckSelectElement.
        currentSelectable = result_left.GetComponent<Selectable>();
        currentSelectable.Select();
        CallSelectItem(currentSelectable);
    }

    /// <summary>
    /// Move to nearest connection element
    /// </summary>
    public void MoveToNearest()
    {
        GameObject result_left = null;

        if (!isWork) return;

        if (currentSelectable == null) return;

        result_left = navigationList.GetNearestConnection(currentSelectable.gameObject);

        if (result_left == null)
        {
            return;
        }

        currentSelectable = result_left.GetComponent<Selectable>();
        currentSelectable.Select();
        CallSelectItem(currentSelectable);
    }

    public void InputKeyNumber(int key)
    {
        // key is a zero-based index into buttons, so 2 clicks the third entry if it has a Button;
        // an index out of range does nothing.
        if (buttons == null || buttons.Count <= key) return;
        if (!isInputNumberKey) return;

        var element = buttons[key].GetComponent<Button>();

        if (element != null)
        {
            element.onClick.Invoke();
        }
    }
    #endregion

    /// <summary>
    /// Removes this group's handlers from the global input events when the object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        DisableGroup(true);
    }

    private void CallSelectItem(Selectable item)
    {
        if (OnSelectItem != null && item != null)
        {
            OnSelectItem(item);
        }
    }
    /// <summary>
    /// Adopts a new EventSystem selection when it is one of this group's buttons, so arrow
    /// navigation continues from it; null and the current item are ignored.
    /// </summary>
    private void CheckSelectElement(GameObject element)
    {
        if (element == null || (currentSelectable != null && element == currentSelectable.gameObject)) return;

        foreach (var obj in buttons)
        {
            if (obj.gameObject == element)
            {
                currentSelectable = element.GetComponent<Selectable>();
                currentSelectable.Select();
                return;
            }
        }
    }

    /// <summary>
    /// Only one hint is shown, by priority Enter, then Space, then E, but the Space and Enter
    /// handlers are subscribed independently; the E flag adds a hint only.
    /// </summary>
    public void SubscribeInputClick()
    {
        if (isEnter)
        {
            UIDescriptionInputPanel.instance.ShowDescriptionsKey(new DesciptionKey[] {chooseEnter});
        } else if (isSpace)
        {
            UIDescriptionInputPanel.instance.ShowDescriptionsKey(new DesciptionKey[] { chooseSpace });
        }
        else if (isE)
        {
            UIDescriptionInputPanel.instance.ShowDescriptionsKey(new DesciptionKey[] { chooseE });
        }

        if (isSpace)
        {
            GlobalInputManager.InterfaceActions.OnSpace -= ClickOnCurrentItem;
            GlobalInputManager.InterfaceActions.OnSpace += ClickOnCurrentItem;
        }	
	    if (isEnter)
        {
            GlobalInputManager.InterfaceActions.OnApply -= ClickOnCurrentItem;
            GlobalInputManager.InterfaceActions.OnApply += ClickOnCurrentItem;
        }
    }
    public void UnsubscribeInputClick()
    {
        // All three hints are hidden whatever flags are set.
        UIDescriptionInputPanel.instance.HideDescriptions(new DesciptionKey[] { chooseEnter });
        UIDescriptionInputPanel.instance.HideDescriptions(new DesciptionKey[] { chooseSpace });
        UIDescriptionInputPanel.instance.HideDescriptions(new DesciptionKey[] { chooseE });

        GlobalInputManager.InterfaceActions.OnSpace -= ClickOnCurrentItem;
        GlobalInputManager.InterfaceActions.OnApply -= ClickOnCurrentItem;
    }
    private void ClickOnCurrentItem()
    {
        // Only Button selectables are clicked; other Selectable types are ignored.
        if (currentSelectable != null && currentSelectable is Button)
        {((Button)currentSelectable).onClick.Invoke();}
    }
}
