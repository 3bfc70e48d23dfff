using System;
using System.Collections;
using Localization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One answer of the dialog window: "1) text" as a button; its text fades in (ShowText) and a click gives the
/// answer to the window. An item with no answer only leads to the next message of the dialog.
/// </summary>
[RequireComponent(typeof(Button))]
public class UIDialogItem : MonoBehaviour
{
    public Button button;
    public Text text;
    public float showTextTime = 0.3f;
    [Tooltip("Текст ответа без варианта: перейти к следующей реплике")]
    public int nextMessageTextId;

    public GamePlayEvents.DialogAnswer answer { get; private set; }

    private UIDialogWindow window;
    private bool isListening;

    public void SetAnswer(int number, GamePlayEvents.DialogAnswer answer, UIDialogWindow window)
    {
        this.answer = answer;
        this.window = window;

        if (button == null)
        {
            button = GetComponent<Button>();
        }
        button.interactable = true;
        if (!isListening)
        {
            isListening = true;
            button.onClick.AddListener(OnClick);
        }

        int textId = answer != null ? answer.answerId : nextMessageTextId;
        text.text = number + ") " + LocalizationManager.GetText(textId);
        text.color = Color.clear;
    }

    /// <summary> Fades the text in, then calls back </summary>
    public void ShowText(Action onShown)
    {
        StartCoroutine(FadeInText(onShown));
    }

    private IEnumerator FadeInText(Action onShown)
    {
        float timer = 0;
        while (timer < showTextTime)
        {
            text.color = Color.Lerp(Color.clear, Color.white, timer / showTextTime);
            yield return null;
            timer += Time.unscaledDeltaTime;
        }
        text.color = Color.white;
        onShown?.Invoke();
    }

    private void OnClick()
    {
        if (window != null)
        {
            window.ClickOnAnswer(this);
        }
    }
}
