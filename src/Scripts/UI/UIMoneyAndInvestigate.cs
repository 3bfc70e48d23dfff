/*
 * Shows player money and intelligence. Init subscribes to the resource change events and writes
 * the current values, and OnDisable unsubscribes. Unity does not call Init, so values appear only
 * after something calls it explicitly.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIMoneyAndInvestigate : MonoBehaviour
{
    public UIText intelligenceAmount;
    public UIText moneyAmount;

    public void Init()
    {
        var player = PlayerManager.instancePlayer;

        player.resources.OnChangeMoney += UpdateMoney;
        player.resources.OnChangeIntelligence += UpdateIntelligence;

        UpdateMoney(player.resources.Money);
        UpdateIntelligence(player.resources.Intelligence);
    }

    void OnDisable()
    {
        var player = PlayerManager.instancePlayer;

        player.resources.OnChangeMoney -= UpdateMoney;
        player.resources.OnChangeIntelligence -= UpdateIntelligence;
    }

    void UpdateMoney(int money)
    {
        moneyAmount.text = money.ToString();
    }

    void UpdateIntelligence(int intelligence)
    {
        intelligenceAmount.text = intelligence.ToString();
    }
}
