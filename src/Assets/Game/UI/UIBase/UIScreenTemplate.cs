using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every screen of the interface. A screen is shown and hidden by a UIScreenManager (UIMainMenuManager in
/// the menu, GameplayUIManager in play): Show activates its view and calls OnShow, Hide calls OnHide and deactivates
/// the view (or, for a screen left visible under a branch screen, only stops it taking clicks). The view is the
/// screen's own object unless a view is set (a screen that keeps working while hidden, e.g. the minimap updating the
/// battle screen's micro map, hides only its view).
/// The key pressed to show a screen is used up (GlobalInputManager.ConsumeInput): it does not also reach what reads
/// the keys after the screen in that frame, e.g. the gameplay opening again the screen that a key just closed.
/// While its input is enabled the screen answers to its interface keys (InitInputActions), shows their hints
/// (InitDescriptionKey) and lets the gamepad move between its buttons (navigation).
/// A screen that sets isControlInput enables and disables its input itself; the others get it on Show.
/// </summary>
public class UIScreenTemplate : MonoBehaviour
{
    /// <summary> The screen enables its input itself (EnableInput in OnShow, DisableInput on close) </summary>
    protected bool isControlInput;

    [Tooltip("What Show/Hide activate and deactivate (empty: the screen's own object)")]
    [SerializeField] private GameObject view;

    private UIScreenInputAction[] inputActions = new UIScreenInputAction[0];
    private UIScreenDescriptionInpuKey[] descriptionKeys = new UIScreenDescriptionInpuKey[0];

    private bool isShown;
    private bool isInputEnabled;
    private bool isNavigationEnabled;
    private bool isDescriptionKeyActive;

    private UISelectionInputGroup _navigation;
    private CanvasGroup _canvasGroup;

    /// <summary> Gamepad/keyboard navigation between the buttons of the screen (added when the screen has none) </summary>
    public UISelectionInputGroup navigation
    {
        get
        {
            if (GetNavigationGroup() == null)
            {
                _navigation = gameObject.AddComponent<UISelectionInputGroup>();
            }
            if (_navigation.buttons == null)
            {
                _navigation.buttons = new List<GameObject>();
            }
            return _navigation;
        }
    }

    // the navigation of the screen if it has one (without adding it)
    private UISelectionInputGroup GetNavigationGroup()
    {
        if (_navigation == null)
        {
            _navigation = GetComponent<UISelectionInputGroup>();
        }
        return _navigation;
    }

    public virtual void Init()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    public bool IsActive()
    {
        return isShown && View.activeInHierarchy;
    }

    public void Show(UIScreenArgs screenArgs = null)
    {
        GlobalInputManager.ConsumeInput();
        gameObject.SetActive(true);
        View.SetActive(true);
        SetViewInteractable(true);
        isShown = true;

        OnShow(screenArgs);

        if (!isControlInput && isShown)
        {
            EnableInput();
        }
    }

    public void Hide(bool isHideView = true)
    {
        if (isShown)
        {
            isShown = false;
            DisableInput();
            OnHide(isHideView);
        }

        if (isHideView)
        {
            View.SetActive(false);
        }
        else
        {
            SetViewInteractable(false);
        }
    }

    private GameObject View => view != null ? view : gameObject;

    protected virtual void OnShow(UIScreenArgs screenArgs = null)
    {
    }

    protected virtual void OnHide(bool isHideView = true)
    {
    }

    #region INPUT

    /// <summary> Sets the interface keys the screen answers to (replaces the previous ones) </summary>
    protected void InitInputActions(params UIScreenInputAction[] actions)
    {
        foreach (var action in inputActions)
        {
            action.Unsubscribe();
        }

        inputActions = actions ?? new UIScreenInputAction[0];

        if (isInputEnabled)
        {
            foreach (var action in inputActions)
            {
                action.Subscribe();
            }
        }
    }

    /// <summary> Sets the key hints shown with the input of the screen (replaces the previous ones) </summary>
    protected void InitDescriptionKey(params UIScreenDescriptionInpuKey[] keys)
    {
        foreach (var key in descriptionKeys)
        {
            if (key != null && Array.IndexOf(keys ?? new UIScreenDescriptionInpuKey[0], key) < 0)
            {
                key.SetVisibleByScreen(false);
            }
        }

        descriptionKeys = keys ?? new UIScreenDescriptionInpuKey[0];
        SetActiveDescriptionKey(isInputEnabled && isDescriptionKeyActive);
    }

    /// <summary> Shows or hides the key hints of the screen </summary>
    protected void SetActiveDescriptionKey(bool isActive)
    {
        isDescriptionKeyActive = isActive;
        foreach (var key in descriptionKeys)
        {
            if (key != null)
            {
                key.SetVisibleByScreen(isActive);
            }
        }
    }

    /// <summary> The screen starts answering to its keys and to navigation </summary>
    public void EnableInput(bool isShowDescriptionKey = true)
    {
        isInputEnabled = true;

        foreach (var action in inputActions)
        {
            action.Subscribe();
        }

        SetActiveDescriptionKey(isShowDescriptionKey);

        var group = GetNavigationGroup();
        if (!isNavigationEnabled && group != null && group.buttons != null && group.buttons.Count > 0)
        {
            isNavigationEnabled = true;
            group.EnableGroup();
        }
    }

    /// <summary> The screen stops answering to its keys and to navigation </summary>
    public void DisableInput()
    {
        isInputEnabled = false;

        foreach (var action in inputActions)
        {
            action.Unsubscribe();
        }

        SetActiveDescriptionKey(false);

        if (isNavigationEnabled)
        {
            isNavigationEnabled = false;
            var group = GetNavigationGroup();
            if (group != null)
            {
                group.DisableGroup();
            }
        }
    }

    #endregion

    /// <summary> Runs the action after a delay in real time (menus run while the game is paused) </summary>
    protected void WaitBeforeAction(float seconds, Action action)
    {
        StartCoroutine(WaitBeforeActionCoroutine(seconds, action));
    }

    private IEnumerator WaitBeforeActionCoroutine(float seconds, Action action)
    {
        yield return new WaitForSecondsRealtime(seconds);
        action?.Invoke();
    }

    private void SetViewInteractable(bool isInteractable)
    {
        if (_canvasGroup == null)
        {
            _canvasGroup = GetComponent<CanvasGroup>();
        }
        if (_canvasGroup != null)
        {
            _canvasGroup.interactable = isInteractable;
            _canvasGroup.blocksRaycasts = isInteractable;
        }
    }
}
