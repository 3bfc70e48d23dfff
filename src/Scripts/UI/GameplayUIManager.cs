using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen manager of the Gameplay scene: the battle HUD, the pause, inventory, map and the other screens
/// (UIScreenName), plus plain UI elements shown by name (a help panel, a dialog window...) whose components get
/// IScreenShow.StartShow when shown and IScreenDisable.Disable when hidden.
/// </summary>
public class GameplayUIManager : UIScreenManager
{
    [Serializable]
    public class UIElement
    {
        public string name;
        public GameObject view;
    }

    public static GameplayUIManager Inst { get; private set; }

    public List<UIElement> elements = new List<UIElement>();

    /// <summary> Name of the screen or element shown now ("Battle", "Help"...; empty when none) </summary>
    public string currentActiveelement { get; private set; } = string.Empty;

    private UIElement currentElement;

    protected override void Awake()
    {
        base.Awake();
        Inst = this;
    }

    public override void Init()
    {
        Inst = this;
        HideElements();
        base.Init();
        // an element that is a screen (the character switch) is initialised with the screens
        foreach (var element in elements)
        {
            var screen = element.view != null ? element.view.GetComponent<UIScreenTemplate>() : null;
            if (screen != null)
            {
                screen.Init();
            }
        }
    }

    public override void Show(UIScreenName screenName, UIScreenArgs screenArgs = null)
    {
        HideElements();
        currentActiveelement = screenName.ToString();
        base.Show(screenName, screenArgs);
    }

    /// <summary> Shows the screen or the element of that name </summary>
    public void ShowUIElement(string elementName)
    {
        UIScreenName screenName;
        if (Enum.TryParse(elementName, out screenName) && GetScreen(screenName) != null)
        {
            Show(screenName);
            return;
        }

        var element = elements.Find(e => e.name == elementName);
        if (element == null || element.view == null)
        {
            Debug.LogError("GameplayUIManager: no UI element " + elementName);
            return;
        }

        HideAll();
        HideElements();

        currentActiveelement = elementName;
        currentElement = element;
        element.view.SetActive(true);
        var elementScreen = element.view.GetComponent<UIScreenTemplate>();
        if (elementScreen != null)
        {
            // shown over the hidden battle screen; the next Show hides it again
            ShowBranchScreen(elementScreen, true);
        }
        foreach (var showable in element.view.GetComponents<IScreenShow>())
        {
            showable.StartShow();
        }
    }

    /// <summary> Hides every screen and element </summary>
    public void HideAllElements()
    {
        HideAll();
        HideElements();
        currentActiveelement = string.Empty;
    }

    private void HideElements()
    {
        foreach (var element in elements)
        {
            if (element.view == null) continue;

            if (element == currentElement)
            {
                foreach (var disable in element.view.GetComponents<IScreenDisable>())
                {
                    disable.Disable();
                }
            }
            element.view.SetActive(false);
        }
        currentElement = null;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (Inst == this)
        {
            Inst = null;
        }
    }
}
