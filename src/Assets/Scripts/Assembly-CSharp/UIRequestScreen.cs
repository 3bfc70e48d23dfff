/*
 * Shows a reusable yes/no or information prompt and runs the caller's OnYes or OnNo action after
 * hiding it. ShowRequest builds the screen from a prefab once and passes the args to
 * UIScreenManager. OnShow fills the message and button labels, picks the button group for the
 * request type, registers Back and marks the window for resizing in the next LateUpdate. In
 * gameplay mode the first yes click is ignored, and Back only dismisses information requests.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

public class UIRequestArgs : UIScreenArgs
{
	public string message;
	public Action OnYes;
	public Action OnNo;
    public RequestType requestType;
    public int yesButtonOverrideId;
    public int noButtonOverrideId;
    public bool gameplayMode;

    public enum RequestType
    {
        Base,
        Information,
    }
}


public class UIRequestScreen : UIScreenTemplate
{
	public UIText text;
	public UIText textYesButton;
	public UIText textNoButton;
    UIRequestArgs currentContent;

    public GameObject baseRequestbuttons;
    public GameObject informationButtons;

    private static UIRequestScreen currentInstance;


    public static void ShowRequest(bool isHideOldView, UIRequestArgs screenArgs)
    {
        if (currentInstance == null)
        {
            GameObject loadObj = Instantiate(Resources.Load<GameObject>("UI/Universal/UIRequestScreen"));
            loadObj.transform.SetSiblingIndex(1);
            currentInstance = loadObj.GetComponent<UIRequestScreen>();
            currentInstance.Init();
        }
        
        UIScreenManager.Instance.ShowBranchScreen(currentInstance, isHideOldView, screenArgs);
    }

	protected override void OnShow(UIScreenArgs screenArgs = null)
    {
        currentContent = screenArgs as UIRequestArgs;
        if (currentContent == null)
        {
            Debug.LogError("ERROR :\tnot\tset\targuments");
            return;
        }

        text.SetText(currentContent.message);
        // Resizing waits for LateUpdate, where UpdateSizeOfText forces a mesh update so the bounds
        // of the new text are measured.
        isNeedResize = true;

        // Resets the gameplay-mode click counter for this showing.
        count = 0;

        baseRequestbuttons.SetActive(currentContent.requestType == UIRequestArgs.RequestType.Base);
        informationButtons.SetActive(currentContent.requestType == UIRequestArgs.RequestType.Information);

        SetButtonsText();

        escape = new UIScreenInputAction(OnEscape, InterfaceActionKey.Back);
        
        InitInputActions(escape);
    }

    UIScreenInputAction escape;

    private const int defaultYesLocId = 216;
    private const int defaultNoLocId = 217;

    /// <summary>
    /// Override ids above zero replace the default localization ids; zero or a negative id falls
    /// back to the defaults.
    /// </summary>
    void SetButtonsText()
    {
        this.textYesButton.text = Localization.LocalizationManager.GetText(currentContent.yesButtonOverrideId > 0 ? currentContent.yesButtonOverrideId : defaultYesLocId);
        this.textNoButton.text = Localization.LocalizationManager.GetText(currentContent.noButtonOverrideId > 0 ? currentContent.noButtonOverrideId : defaultNoLocId);
    }

    int count = 0;

    bool isNeedResize;

    void LateUpdate()
    {
        if (isNeedResize)
        {
            isNeedResize = false;
            UpdateSizeOfText();   
        }
    }

    public void OnClickYes()
    {
        if (currentContent != null && currentContent.gameplayMode)
        {
            count++;
            // The first click makes count 1 and returns; the second reaches 2 and confirms.
            if (count < 2)
                return;
        }
        CloseScreen();
        if (currentContent != null && currentContent.OnYes != null)
        {
            currentContent.OnYes.Invoke();
        }
    }

    public void OnClickNo()
    {
        CloseScreen();
        if (currentContent != null && currentContent.OnNo != null)
        {
            currentContent.OnNo.Invoke();
        }
    }

    [InspectorButton("UpdateSizeOfText")]
	public bool updateSize;

    public RectTransform window;
	public float sizeOfffset;

	/// <summary>
	/// Keeps the window width and sets its height to the text bounds height plus sizeOfffset; e.g.
	/// 120 + 40 gives 160.
	/// </summary>
	void UpdateSizeOfText()
	{
		text.ForceMeshUpdate();
		Vector2 sizeData = text.textBounds.size;
		sizeData.x = window.sizeDelta.x;
		sizeData.y = sizeData.y + sizeOfffset;
		window.sizeDelta = sizeData;
	}


	void CloseScreen()
	{
        UIScreenManager.Instance.HideBranchScreen(this);
	}



    private void OnEscape() 
    {
        // Back is ignored for Base requests, so they must be answered with a button; for
        // Information requests it acts like No and runs OnNo.
        if (currentContent.requestType != UIRequestArgs.RequestType.Information)
        {
            return;
        }
        OnClickNo();
    }
}
