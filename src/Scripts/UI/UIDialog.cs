/*
 * Drives a dialog window. StartShow reads the current dialog from the event manager, pauses
 * gameplay and fills the label, portraits, background and first message page. A localized message
 * is split on a divider character into pages. While more pages remain, a single placeholder answer
 * with no data advances to the next page; on the last page the real answers are listed, limited to
 * those whose money, intelligence and item conditions the player meets. Clicking an answer fades
 * out the others, then applies that answer or moves to the next page. Resize grows the window from
 * layout sizes captured in Start.
 */
using UnityEngine;
using System;
using Localization;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic; 

public class UIDialogWindow : MonoBehaviour, IScreenShow, IScreenDisable
{
    public Text label;
    public Text message;
    public Image leftPortret;
    public UIAspectRatioImage rightPortret;
    public GameObject rightFramePortret;
    public Image backImage;
    public RectTransform parentAnswers;
    public UIDialogItem answerItem;
    public UISelectionInputGroup seletionGroup;
    public DesciptionKey closeButtonDescription;
    public DesciptionKey useButtonDescription;
    /// <summary>
    /// Set in StartShow and cleared in Disable; FillDialogInfo and FillAnswer read it, so they must
    /// run between those two calls.
    /// </summary>
    GamePlayEvents.DialogProperty dialogProps;

    /// <summary>
    /// Splits one localized message into successive pages; a message without this character yields
    /// a single page.
    /// </summary>
    const char specialDivideSymbol = '®';

    /// <summary>
    /// Pages of the current message; currentMessage is the index shown, advanced in
    /// HideAnswerAndApply.
    /// </summary>
    string[] messages;
    int currentMessage;
    public RectTransform window;
    public UIResizeElementOfContent answerConteinter;

    /// <summary>
    /// Layout baselines read in Start; Resize adds the change in message height to them, so they
    /// must be captured before any resize alters the layout.
    /// </summary>
    float basePositionAnswer;
    Vector2 baseWindowSize;
    float baseMessageHeight;
    List<UIDialogItem> answersPool = new List<UIDialogItem>();

    public void StartShow()
    {

        dialogProps = GamePlayEvents.EventDialogManager.currentDialog;
        FillDialogInfo();

        UIDescriptionInputPanel.instance.ShowDescriptionsKey(new DesciptionKey[] { useButtonDescription });

        GamePlayStateManager.Inst.SetPause(true);
        GamePlayStateManager.Inst.DisableInput();
        GlobalInputManager.SetActiveCursor(CursorType.UI);
    }

    /// <summary>
    /// Returns the first inactive pooled item, or instantiates a new one under parentAnswers and
    /// adds it to the pool; callers must activate it, otherwise the next read returns the same item
    /// again.
    /// </summary>
    UIDialogItem getAnswerItem
    {
        get
        {
            foreach (UIDialogItem item in answersPool)
            {
                if (!item.gameObject.activeSelf)
                {
                    return item;
                }
            }

            answersPool.Add(Instantiate(answerItem.gameObject, parentAnswers, false).GetComponent<UIDialogItem>());
            return answersPool[answersPool.Count - 1];
        }
    }

    void FillDialogInfo()
    {
        label.text = LocalizationManager.GetText(dialogProps.labelId);

        int messagesID = dialogProps.messageId;

        messages = LocalizationManager.GetText(messagesID).Split(specialDivideSymbol);
        currentMessage = 0;

        message.text = messages[currentMessage];

        rightPortret.SetImage(dialogProps.right);
        // The right portrait and its frame are hidden when the dialog has no right image, and the
        // background image is hidden when it has no sprite.
        rightPortret.enabled = dialogProps.right != null;
        rightFramePortret.SetActive(rightPortret.enabled);
        backImage.sprite = dialogProps.back;
        backImage.enabled = dialogProps.back != null;

        // A message split into three pages shows the placeholder answer on pages 0 and 1 and the
        // real answers only on page 2.
        if (messages.Length > 1)
        {
            FillFakeAnswer();
        }
        else
        {
            FillAnswer();
        }
    }

    void FillFakeAnswer()
    {
        var item = getAnswerItem;
        item.gameObject.SetActive(true);

        // Numbered 1 and given null answer data; HideAnswerAndApply treats a null answer as a
        // request for the next page.
        item.SetAnswer(1, null, this);

        Button[] buttonForSelect = new Button[1] { item.GetComponent<Button>() };
        StartCoroutine(WaitActivateInputAnswers(buttonForSelect));

        Resize();
    }

    void FillAnswer()
    {
        List<Button> buttonForSelect = new List<Button>(dialogProps.answers.Length);
        // Numbering counts only answers that pass their condition, so if the second of three
        // answers fails, the shown items are numbered 1 and 2.
        int counterEnabledAnswer = 1;

        for (int i = 0; i < dialogProps.answers.Length; i++)
        {


            if (IsConditionFulfilled(dialogProps.answers[i].inventroyCondition))
            {
                var item = getAnswerItem;
                item.gameObject.SetActive(true);

                item.SetAnswer(counterEnabledAnswer, dialogProps.answers[i], this);
                buttonForSelect.Add(item.GetComponent<Button>());

                counterEnabledAnswer++;

            }
        }

        StartCoroutine(WaitActivateInputAnswers(buttonForSelect.ToArray()));

        Resize();
    }

    /// <summary>
    /// Hides pooled answers and clears dialogProps, so StartShow must run again before the dialog
    /// can be refilled.
    /// </summary>
    public void Disable()
    {
        DisableAllAnswer();
        dialogProps = null;

        seletionGroup.DisableGroup(true);

        UIDescriptionInputPanel.instance.HideDescriptions(new DesciptionKey[] { useButtonDescription });
    }

    /// <summary>
    /// Checks minimums in order: money, then intelligence, then, only when an item is required, the
    /// number of occupied bag slots holding an item with the same Id. The code counts matching
    /// slots, so a count of 2 needs two such slots.
    /// </summary>
    bool IsConditionFulfilled(GamePlayEvents.DialogInventoryData conditionData)
    {
        var inventory = PlayerManager.instancePlayer.inventory;
        var resource = PlayerManager.instancePlayer.resources;

        if (resource.Money < conditionData.money)
        {
            return false;
        }

        if (resource.Intelligence < conditionData.intelligence)
        {
            return false;
        }

        if (conditionData.item == null)
        {
            return true;
        }

        int amountItem = 0;

        foreach (var item in inventory.Bag.slots)
        {
            if (item.IsBusy && item.Item != null && item.Item.data != null && item.Item.data.Id == conditionData.item.Id)
            {
                amountItem++;
            }
        }

        if (amountItem < conditionData.count)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Waits one frame before each button and starts its text reveal. Only the first button's
    /// ShowText gets a callback, which initializes and enables the selection group with all the
    /// buttons; the others get none.
    /// </summary>
    IEnumerator WaitActivateInputAnswers(Button[] buttons)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            yield return null;
            if (i == 0)
            {
                buttons[i].GetComponent<UIDialogItem>().ShowText(() => { seletionGroup.InitSelectGroup(buttons); seletionGroup.EnableGroup(null); });
            }
            else
            {
                buttons[i].GetComponent<UIDialogItem>().ShowText(null);
            }
        }
    }

    void Close()
    {
        GameplayUIManager.Inst.ShowUIElement("Battle");
    }

    public void ClickOnAnswer(UIDialogItem answer)
    {
        StartCoroutine(HideAnswerAndApply(answer));
    }

    /// <summary>
    /// Disables every other pooled button, then fades their text from white to clear over 0.5
    /// seconds of unscaled time, so Time.timeScale does not affect the fade.
    /// </summary>
    IEnumerator HideAnswerAndApply(UIDialogItem answer)
    {
        foreach (var item in answersPool)
        {
            if (item != answer)
            {
                item.button.interactable = false;
            }
        }

        // alpha animation
        float effectTime = 0.5f;
        float timer = 0;

        while (timer < effectTime)
        {
            yield return null;
            timer += Time.unscaledDeltaTime;

            Color color = Color.Lerp(Color.white, Color.clear, timer / effectTime);
            ChangeColorAllAnswers(color, answer);
        }

        ChangeColorAllAnswers(Color.clear, answer);

        if (answer.answer != null)
        {
            GamePlayEvents.EventDialogManager.UseAnswer(answer.answer);
        }
        else
        {
            DisableAllAnswer();

            // With three pages, clicking the placeholder on page 1 sets currentMessage to 2, which
            // equals Length - 1, so the real answers are filled.
            currentMessage++;
            if (currentMessage < messages.Length)
                message.text = messages[currentMessage];

            if(currentMessage < messages.Length - 1)
            {
                FillFakeAnswer();
            }
            else
            {
                FillAnswer();
            }
        }
    }

    /// <summary>
    /// Clears the text color as well as deactivating, so a reused item starts with invisible text.
    /// </summary>
    void DisableAllAnswer()
    {
        foreach (var item in answersPool)
        {

            item.text.color = Color.clear;
            item.gameObject.SetActive(false);
        }
    }

    void ChangeColorAllAnswers(Color color, UIDialogItem notChangeColor)
    {
        foreach (var item in answersPool)
        {
            if (item != notChangeColor)
            {
                item.text.color = color;
            }
        }
    }

    void Start()
    {
        basePositionAnswer = parentAnswers.anchoredPosition.y;
        baseWindowSize = window.sizeDelta;
        baseMessageHeight = message.rectTransform.sizeDelta.y;
    }

    /// <summary>
    /// Fits the message height to its text and lets the answer container resize. The window then
    /// grows by the message growth plus the container height, and the container moves down by the
    /// message growth. Example: a base height of 100 and a new height of 160 add 60 to the window
    /// and lower the answers by 60.
    /// </summary>
    void Resize()
    {
        message.rectTransform.sizeDelta = new Vector2(message.rectTransform.sizeDelta.x, UIHelper.GetResizeSizeTextRect(message).y);

        answerConteinter.Resize();

        Vector2 newSizeWindow = baseWindowSize;
        newSizeWindow.y += message.rectTransform.sizeDelta.y - baseMessageHeight;
        newSizeWindow.y += answerConteinter.rectTransform.sizeDelta.y;

        answerConteinter.rectTransform.anchoredPosition = new Vector2(answerConteinter.rectTransform.anchoredPosition.x, basePositionAnswer - (message.rectTransform.sizeDelta.y - baseMessageHeight));

        window.sizeDelta = newSizeWindow;
    }
}
