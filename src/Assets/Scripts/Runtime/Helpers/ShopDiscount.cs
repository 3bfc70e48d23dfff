using System;
using UnityEngine;

/// <summary>
/// Passive effect of equipment that changes prices in shops (ShopUtility): the shop's prices go down by
/// moneyDiscountAmount percent and what the shop pays for the player's items goes up by moneyOverchargeAmount percent.
/// </summary>
[Serializable]
public class ShopDiscount : IPassiveEffect
{
    [Tooltip("Скидка на покупку в магазине, %")]
    public float moneyDiscountAmount;
    [Tooltip("Надбавка при продаже в магазин, %")]
    public float moneyOverchargeAmount;

    public PassiveEffectType GetPassiveEffectType()
    {
        return PassiveEffectType.ShopDiscount;
    }

    // Nothing to do on the unit: the shop reads the amounts when it prices an item
    public void ExecuteEffect(Unit target)
    {
    }

    public string Description
    {
        get
        {
            string res = string.Empty;
            if (moneyDiscountAmount != 0)
            {
                res += "$ -" + moneyDiscountAmount.ToString("0.#") + "%";
            }
            if (moneyOverchargeAmount != 0)
            {
                if (res.Length > 0)
                {
                    res += "\n";
                }
                res += "$ +" + moneyOverchargeAmount.ToString("0.#") + "%";
            }
            return res;
        }
    }
}
