using System.Collections;
using TMPro;
using UnityEngine;

public class UILoadingScreenHint : MonoBehaviour
{
    /// <summary>
    /// минимальный ID хинта в таблице локализации
    /// </summary>
    [Tooltip("Минимальный ID хинта в таблице локализации")]
    public int MinHintLocId = 01227;

    /// <summary>
    /// максимальный ID хинта в таблице локализации
    /// </summary>
    [Tooltip("Максимальный ID хинта в таблице локализации")]
    public int MaxHintLocId = 01267;

    /// <summary>
    /// текстовое поле хинта
    /// </summary>
    [Tooltip("Текстовое поле хинта")]
    public UIText hintText;

    // текущий ID показываемого хинта
    int curHintIdx;

    /// <summary>
    /// Показать рандомный хинт
    /// </summary>
    public void ShowRandomHint()
    {
        // The int overload of Random.Range excludes the upper bound, hence the +1 to include
        // MaxHintLocId.
        curHintIdx = Random.Range(MinHintLocId, MaxHintLocId + 1);
        ShowCurrentHint();
    }

    public void OnButtonForward()
    {
        // Wraps within the id range. Back does the same the other way.
        curHintIdx++;
        if ( curHintIdx > MaxHintLocId )
            curHintIdx = MinHintLocId;

        ShowCurrentHint();

        SetButtonClickedStatus();
    }
    public void OnButtonBack()
    {
        curHintIdx--;
        if (curHintIdx < MinHintLocId)
            curHintIdx = MaxHintLocId;

        ShowCurrentHint();

        SetButtonClickedStatus();
    }

    /// <summary>
    /// True for 0.25 s of real time after an arrow click. The loading screen reads it so that click
    /// does not count as a close request.
    /// </summary>
    bool isButtonClicked;
    /// <summary>
    /// кнопка только что была кликнута
    /// </summary>
    public bool IsButtonClicked => isButtonClicked;

    // показывает текущий хинт
    void ShowCurrentHint()    {
        hintText.text = Localization.LocalizationManager.GetText(curHintIdx);
    }
    /// <summary>
    /// Установка признака, что кнопку только что нажали
    /// </summary>
    void SetButtonClickedStatus()
    {
        // Restarts the 0.25 s window on every click. This component runs no other coroutine for
        // StopAllCoroutines to cancel.
        StopAllCoroutines();
        StartCoroutine(SetButtonClickedStatusCoroutine());
    }
    const float ButtonClickedStatusTime = 0.25f;
    IEnumerator SetButtonClickedStatusCoroutine()
    {
        isButtonClicked = true;

        float time = 0;

        do
        {
            yield return null;
            time += Time.unscaledDeltaTime;
        } while ( time < ButtonClickedStatusTime );

        isButtonClicked = false;
    }

}
