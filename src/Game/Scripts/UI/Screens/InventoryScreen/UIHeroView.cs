/*
 * Shows the current player's character skeleton in the inventory and dresses it in one combined
 * Spine skin. Show moves the equipment-change subscription from the previous player to the current
 * one, then builds the skin for the first time. UpdateEquip(Slot) keeps active only the skeleton
 * paired with the player's character type. UpdateEquip(SkeletonGraphic) builds a fresh skin in
 * three steps: it adds the default skin items, leaving out any types that equipped clothing
 * overrides, then adds each equipped item's skins, then applies the result. Empty slots and the
 * second weapon slot are ignored in both passes.
 */
using System;
using System.Collections.Generic;
using InventorySystem;
using Spine;
using Spine.Unity;
using UnityEngine;
using Slot = InventorySystem.Slot;

public class UIHeroView : MonoBehaviour
{
    /// <summary>
    /// One entry per character type, filled in the inspector; the skeleton of the entry that
    /// matches the player's type is the one that gets dressed.
    /// </summary>
    [SerializeField] private List<CharacterSkeletonPair> skeletons = new List<CharacterSkeletonPair>();
    private UnitPlayer currentPlayer;

    /// <summary>
    /// Method opens the hero view for current player and equips all items and skins on the
    /// body
    /// </summary>
    public void Show()
    {
        // Removes the handler from the previous player's equipment so that changes to that player
        // no longer redraw this view.
        if (currentPlayer != null)
            currentPlayer.inventory.Equip.OnEquipChange -= UpdateEquip;

        currentPlayer = PlayerManager.instancePlayer;
        currentPlayer.inventory.Equip.OnEquipChange += UpdateEquip;

        gameObject.SetActive(true);
        UpdateEquip();
    }

    /// <summary>
    /// The unused slot parameter matches the OnEquipChange event signature, and the null default
    /// lets Show call this directly. The whole skin is rebuilt on every change, whichever slot
    /// changed.
    /// </summary>
    private void UpdateEquip(Slot slot = null)
    {
        SkeletonGraphic anim = null;
        // Every paired skeleton is switched on or off. If several entries share the character
        // type, all of them stay visible and the last one is the one dressed.
        foreach (var skeleton in skeletons)
        {
            var isCharacterSkeleton = skeleton.character == currentPlayer.charType;
            skeleton.skeleton.gameObject.SetActive(isCharacterSkeleton);
            if (isCharacterSkeleton)
                anim = skeleton.skeleton;
        }

        // With no matching skeleton there is nothing to dress, so the whole hero view is hidden
        // after logging the error.
        if (anim == null)
        {
            Debug.LogError($"Skeleton animation not found for character {currentPlayer.charType.ToString()}");
            gameObject.SetActive(false);
            return;
        }

        UpdateEquip(anim);
    }

    /// <summary>
    /// Method repacks all skins into one skin and applies it to the skeleton
    /// </summary>
    private void UpdateEquip(SkeletonGraphic skGraphic)
    {
        // A new skin is built each time so that attachments from items that were taken off do not
        // linger.
        var newSkin = new Skin("Base");
        EquipSkinsBase(newSkin, skGraphic);
        EquipItems(newSkin, skGraphic, currentPlayer.inventory.Equip.slots);
        RepackAndApply(newSkin, skGraphic);
    }

    private void EquipSkinsBase(Skin skin, SkeletonGraphic anim)
    {
        var characterData = PlayerProfileController.GetCharacterData(currentPlayer.charType);
        var defaultSkinItems = characterData.skin.skinItems;

        var bannedMask = GetBannedDefaultSkinsMask();
        foreach (var skinItem in defaultSkinItems)
        {
            // Skips a default item when its type flag is in the banned mask. For example, equipped
            // clothing with overrideDefaultSkin and a given subItemType suppresses the default
            // item of that type.
            if (bannedMask is var type && type.HasFlag(skinItem.type))
                continue;

            // Default skin names that the skeleton data lacks are skipped without error.
            var defaultSkin = anim.Skeleton.Data.FindSkin(skinItem.name);
            if (defaultSkin != null)
                skin.AddSkin(defaultSkin);
        }
    }

    private void EquipItems(Skin skin, SkeletonGraphic anim, List<Slot> slots)
    {
        foreach (var itemSlot in slots)
        {
            // The second weapon slot is left out, so only the first weapon is drawn on the body.
            if (!itemSlot.IsBusy || itemSlot == currentPlayer.inventory.Equip.SecondWeaponSlot)
                continue;

            var data = itemSlot.Item.data;

            if (data is not IEquippable equippable)
                continue;

            foreach (var skinName in equippable.SpineSkins)
            {
                var equippableSkin = anim.Skeleton.Data.FindSkin(skinName);
                // If no skin has exactly this name, the lookup falls back to searching attachment
                // names.
                if (equippableSkin == null &&
                    TryToFindSkinsArrayIndexInAttachments(skinName, anim.Skeleton.Data.Skins.Items, out int skinIndex))
                    equippableSkin = anim.Skeleton.Data.Skins.Items[skinIndex];
                
                if (equippableSkin != null)
                    skin.AddSkin(equippableSkin);
            }
        }
    }

    /// <summary>
    /// Scans the skins in order and returns the index of the first skin that has an attachment with
    /// a '/'-separated name segment equal to askedName. For example, an attachment named "a/b/c"
    /// matches "b". The cost grows with skins times attachments.
    /// </summary>
    private bool TryToFindSkinsArrayIndexInAttachments(string askedName, Skin[] skins, out int skinIndex)
    {
        for (int i = 0; i < skins.Length; i++)
        {
            foreach (var keyValuePair in skins[i].Attachments)
            {
                var skinsInAttachment = keyValuePair.Value.Name.Split('/');

                foreach (var skinName in skinsInAttachment)
                {
                    if (skinName == askedName)
                    {
                        skinIndex = i;
                        return true;
                    }
                }
            }
        }

        // The index is 0 on failure, so callers must act on it only when the method returns true.
        skinIndex = 0;
        return false;
    }

    private ClothesType GetBannedDefaultSkinsMask()
    {
        // The mask starts with no flags set, and each qualifying clothes item ORs in its own type.
        ClothesType bannedMask = default;
        var equip = currentPlayer.inventory.Equip;

        foreach (var itemSlot in equip.slots)
        {
            if (!itemSlot.IsBusy || itemSlot == equip.SecondWeaponSlot)
                continue;

            var data = itemSlot.Item.data;

            if (data is ClothesData { overrideDefaultSkin: true } clothesData)
                bannedMask |= clothesData.subItemType;
        }

        return bannedMask;
    }

    /// <summary>
    /// SetSlotsToSetupPose makes the slots take the new skin's attachments, and applying the
    /// animation state afterwards restores the current animation pose over the setup pose.
    /// </summary>
    private void RepackAndApply(Skin skin, SkeletonGraphic anim)
    {
        anim.Skeleton.SetSkin(skin);
        anim.Skeleton.SetSlotsToSetupPose();
        anim.AnimationState.Apply(anim.Skeleton);
    }

    /// <summary>
    /// Serializable so that the skeletons list can be edited in the inspector.
    /// </summary>
    [Serializable]
    private class CharacterSkeletonPair
    {
        public CharacterType character;
        public SkeletonGraphic skeleton;
    }
}
