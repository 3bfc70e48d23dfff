/*
 * Item data asset for a weapon part, created from the asset menu; its constructor marks it as an
 * equipable, sellable WeaponPart item. It holds a full RangedWeaponParams block that inspector
 * buttons copy to and paste from WeaponPartTools. Its description joins the coloured rarity, the
 * localized text and a summary of those params filtered by statsMask.
 */
using Localization;
using PolyAndCode.UI;
using UnityEngine;

[CreateAssetMenu(fileName = "ItemName", menuName = "ItemsData/WeaponPart")]
public class WeaponPart : ItemData
{
    public RangedWeaponSubtype subtypeMask;
    public WeaponStatType statsMask;
    public RangedWeaponSlotType partType;
    [DrawIf(nameof(partType), RangedWeaponSlotType.Main)] public Sprite resultIco;
    public string spineSkinName;

    public bool universal;

    [InspectorButton("CopyParams")] public bool copyParams;
    [InspectorButton("PasteParams")] public bool pasteParams;

    public RangedWeaponParams weaponParams = new();

    public WeaponPart()
    {
        Type = ItemType.WeaponPart;
        isEquipable = true;
        isSellable = true;
    }

    public WeaponParams GetWeaponParams() => weaponParams;

    public void CopyParams()
    {
        WeaponPartTools.CopyParams(weaponParams);
    }

    public void PasteParams()
    {
        // Replaces the whole params object with the one that WeaponPartTools returns.
        weaponParams = WeaponPartTools.GetCopiedParams();
    }

    public override string Description => WeaponPartTools.ColoredRarity(rarity) + "\n" + LocalizationManager.GetText(descriptionId) + "\n" + WeaponPartTools.GetParamsDescription(weaponParams, statsMask, partType == RangedWeaponSlotType.Main);
}
