using UnityEngine;

/// <summary>
/// Gun bench recipe: which kind and rarity of gun it makes and which part slots it needs
/// (WeaponPartTools.CanAssembleWeaponFromBlueprint / GetWeaponFromParts). Learnt by picking it up (profile blueprints.guns).
/// </summary>
[CreateAssetMenu(fileName = "ItemName", menuName = "ItemsData/RangedWeaponBlueprint")]
public class RangedWeaponBlueprint : ItemData
{
    [Header("Чертёж оружия")]
    public RangedWeaponSubtype weaponSubType = RangedWeaponSubtype.Pistol;
    [Tooltip("Слоты деталей, которые нужны для сборки")]
    public RangedWeaponSlotType allowSlotsMask = RangedWeaponSlotType.Main;
    [Tooltip("Количество дополнительных слотов")]
    public int additionalSlotsCount;

    public RangedWeaponBlueprint()
    {
        Type = ItemType.WeaponBlueprint;
        lootType = LootType.Blueprints;
        isSellable = false;
    }
}
