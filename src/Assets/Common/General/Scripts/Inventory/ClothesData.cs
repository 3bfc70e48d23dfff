using System;
using UnityEngine;

/// <summary>
/// Body part a piece of clothing covers: equipped clothes that override the default skin hide the character's
/// default skins of these parts (PlayerSkinData).
/// </summary>
[Serializable]
[Flags]
public enum ClothesType
{
    Head = 1,
    Body = 2,
    Legs = 4,
    Backpack = 8
}

/// <summary>
/// Wearable equipment (hats, coats, amulets...): passive effects while equipped, on-hit effects, and the Spine skins
/// it puts on the character.
/// </summary>
[CreateAssetMenu(fileName = "ItemName", menuName = "ItemsData/Clothes")]
public class ClothesData : ItemData, IEquippable
{
    [Header("Экипировка")]
    public ClothesType subItemType = ClothesType.Body;
    [Tooltip("Скрывает скины персонажа по умолчанию того же типа")]
    public bool overrideDefaultSkin;
    public string[] spineSkins = new string[0];

    public EffectContainer[] effects = new EffectContainer[0];

    public int effectsCount => effects == null ? 0 : effects.Length;

    public string[] SpineSkins => spineSkins ?? new string[0];

    public string EffectsDescription => PaperDolls.EquipmentDescription.OfEffects(effects);

    public ClothesData()
    {
        Type = ItemType.Clothes;
        isEquipable = true;
    }

    public EffectContainer[] GetAllEffects()
    {
        return effects ?? new EffectContainer[0];
    }

    public int GetEffectsCount()
    {
        return effectsCount;
    }
}

namespace PaperDolls
{
    /// <summary>
    /// Text of the stats an equipped item gives (the "stats" part of the item popup).
    /// </summary>
    public static class EquipmentDescription
    {
        public static string OfEffects(EffectContainer[] effects)
        {
            string res = string.Empty;
            if (effects == null)
            {
                return res;
            }
            foreach (var container in effects)
            {
                if (container == null || container.passiveEffectFactory == null)
                {
                    continue;
                }
                if (container.activationType != EffectActivationType.InEquip && container.activationType != EffectActivationType.Passive)
                {
                    continue;
                }
                IPassiveEffect effect = container.passiveEffectFactory.GetEffect();
                if (effect != null && !string.IsNullOrEmpty(effect.Description))
                {
                    res += effect.Description + "\n";
                }
            }
            return res;
        }
    }
}
