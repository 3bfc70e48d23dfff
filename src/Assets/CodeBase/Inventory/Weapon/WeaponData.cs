using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A ranged weapon the player equips. Either an asset of its own (the characters' base guns) or assembled at the
/// gun bench from a RangedWeaponBlueprint and WeaponParts (isComposite: parts and bluePrintId are saved with the
/// slot and the weapon is rebuilt from them on load).
/// </summary>
[CreateAssetMenu(fileName = "ItemName", menuName = "ItemsData/Weapon")]
public class WeaponData : ItemData, IEquippable
{
    [Header("Оружие")]
    [SerializeField] private RangedWeaponSubtype weaponSubType = RangedWeaponSubtype.Pistol;
    [Tooltip("Уровень оружия (1-3)")]
    public int level = 1;
    public RangedWeaponParams weaponParams = new RangedWeaponParams();
    public string[] spineSkins = new string[0];
    public EffectContainer[] effects = new EffectContainer[0];

    [HideInInspector] public WeaponPart[] parts = new WeaponPart[0];

    public WeaponData()
    {
        Type = ItemType.Weapon;
        isEquipable = true;
        slotTypeMask = InventorySlotType.Weapon;
    }

    /// <summary>
    /// Kind of gun (animations and aiming depend on it); an assembled gun is of its blueprint's kind.
    /// </summary>
    public RangedWeaponSubtype rangedType
    {
        get
        {
            if (isComposite && !string.IsNullOrEmpty(bluePrintId) && DataBaseManager.IsKeyContains(bluePrintId)
                && DataBaseManager.GetItem(bluePrintId) is RangedWeaponBlueprint bp)
            {
                return bp.weaponSubType;
            }
            return weaponSubType;
        }
    }

    public WeaponParams GetWeaponParams() => weaponParams;

    public override string Description =>
        WeaponPartTools.ColoredRarity(rarity) + "\n" + base.Description + "\n"
        + WeaponPartTools.GetParamsDescription(weaponParams) + WeaponPartTools.GetDevicesDescription(weaponParams);

    public override string[] GetChildItems()
    {
        if (parts == null)
        {
            return new string[0];
        }
        var names = new string[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            names[i] = parts[i].Id;
        }
        return names;
    }

    #region IEquippable

    public EffectContainer[] GetAllEffects()
    {
        return effects ?? new EffectContainer[0];
    }

    public int GetEffectsCount()
    {
        return effects == null ? 0 : effects.Length;
    }

    public string[] SpineSkins
    {
        get
        {
            var skins = new List<string>();
            if (spineSkins != null)
            {
                skins.AddRange(spineSkins);
            }
            if (parts != null)
            {
                foreach (var part in parts)
                {
                    if (part != null && !string.IsNullOrEmpty(part.spineSkinName))
                    {
                        skins.Add(part.spineSkinName);
                    }
                }
            }
            return skins.ToArray();
        }
    }

    public string EffectsDescription => PaperDolls.EquipmentDescription.OfEffects(effects);

    #endregion
}
