/*
 * A player variant that adds an aim-driven weapon bone, fire point lookup, and Spine skins rebuilt
 * from the equipped items. Initialize also collects one weapon bone per skeleton, in the same
 * order as skeletonAnimations, and hooks UpdateLocal so the bone is placed again on every skeleton
 * update. RefreshSpineEquip only raises a flag. LateUpdate then starts a coroutine that, for each
 * skeleton, builds a skin from the character's default parts minus the types overridden by
 * clothing, adds the equipped item skins, and applies the result, waiting one frame between steps.
 */
using InventorySystem;
using Spine;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultiSkeletonAnimationPlayer : MultiSkeletonAnimationBase
{
    /// <summary>
    /// Slot types whose changes trigger a skin rebuild. With 0, only a null slot does.
    /// </summary>
    public InventorySlotType updatingMask = 0;

    //IK points
    public string firePointName;
    public string firePointAttach;

    public string firePointPistolName;
    public string firePointPistolAttach;

    public string weaponBoneName;
   
    private List<Spine.Bone> weaponBones = new List<Spine.Bone>();
    private List<InventorySystem.Slot> currentSlots;
    private bool updateFlag = false, busyFlag = false;

    private UnitPlayer player;

    private Dictionary<SkeletonAnimation, Skin> baseSkins;

    private void LateUpdate()
    {
        if (updateFlag && !busyFlag)
        {
            // The flag is cleared once the coroutine starts, so several changes in one frame cause
            // a single rebuild.
            StartCoroutine(UpdateEquipAsync());
            updateFlag = false;
        }
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    public override void Initialize(bool overwrite)
    {
        Clear();

        player = GetComponent<UnitPlayer>();

        var nameTable = animationNameTable;
        var skeletonTable = animationSkeletonTable;

        foreach (var sa in skeletonAnimations)
        {
            sa.Initialize(false);
            sa.AnimationState.Event += InvokeAnimationEvent;
            sa.AnimationState.End += InvokeAnimationEnd;
            sa.UpdateLocal += SkeletonAnimationUpdateLocal;

            if (!string.IsNullOrEmpty(weaponBoneName))
            {
                var bone = sa.Skeleton.FindBone(weaponBoneName);
                if (bone == null)
                {
                    Debug.LogError("Weapon IK bone not found on skeleton " + sa.name);
                }
                // The bone is added even when null so that indices stay aligned with
                // skeletonAnimations; null bones are skipped during updates.
                weaponBones.Add(bone);
            }

            foreach (var a in sa.Skeleton.Data.Animations)
            {
                nameTable[a.Name] = a;
                skeletonTable[a] = sa;
            }
        }



        SetActiveSkeleton(skeletonAnimations[0]);
        SetAnimation(AnimationBlendLayer.Base, initialAnimation, initialLoop, false);
    }

    protected override void Clear()
    {
        animationNameTable.Clear();
        animationSkeletonTable.Clear();
        weaponBones.Clear();
    }

    private void SkeletonAnimationUpdateLocal(ISkeletonAnimation animated)
    {
        if (string.IsNullOrEmpty(weaponBoneName)) return;

        // The index of the current skeleton selects its own weapon bone.
        int index = skeletonAnimations.IndexOf(CurrentSkeletonAnimation);
        Bone bone = weaponBones[index];

        if (bone == null)
            return;

        float fromAngle = AngleHelper.Vector2Angle(player.input.attackVector);
        float faceAngle = AngleHelper.Direction8ToEulerZ(player.FaceDirection);
        float delta = faceAngle - fromAngle;

        float maxDelta = 15; //clamp angle
        // Keeps the aim within 15 degrees of the facing. For example, with a face of 90 and an aim
        // of 120, delta is -30, which gives 105; with an aim of 60, delta is 30, which gives 75.
        // The test for below -180 handles wraparound: with a face of 10 and an aim of 350, delta
        // is -340, which gives -5.
        if (!AngleHelper.IsAnglesClose(faceAngle, fromAngle, maxDelta))
        {
            fromAngle = (delta > 0 || delta < -180) ? faceAngle - maxDelta : faceAngle + maxDelta;
        }

        fromAngle = AngleHelper.FixAngle(fromAngle);

        const float boneDistance = 5f;

        // The bone target is a point 5 units from VisualCenter along the clamped angle.
        Vector2 pos = AngleHelper.GetPos(player.VisualCenter, fromAngle, boneDistance);

        Vector2 localPos = currentSkeletonAnimation.transform.InverseTransformPoint(pos);

        // Multiplying by ScaleX undoes the mirroring, because the bone's local space flips with
        // the skeleton.
        localPos.x *= Skeleton.ScaleX;

        bone.SetLocalPosition(localPos);
    }

    public Vector3 GetFirePointPosition()
    {
        // Pistols use their own fire point slot and attachment.
        bool isPistol = player.CurrentRangedWeaponData.rangedType == RangedWeaponSubtype.Pistol;

        string slot = isPistol ? firePointPistolName : firePointName;
        string attach = isPistol ? firePointPistolAttach : firePointAttach;

        return GetPointAttachmentPosition(slot, attach);
    }

    public void RefreshSpineEquip(List<InventorySystem.Slot> slots, InventorySystem.Slot slot)
    {
        currentSlots = slots;
       
        // A null slot always forces a rebuild. Other slots do so only if their type is in
        // updatingMask and they are not the second weapon slot.
        if (CheckSlot(slot))
        {
            updateFlag = true;
        }
    }

    private bool CheckSlot(InventorySystem.Slot slot)
    {
        if (slot == null)
            return true;

        bool isUpdatingSlot = updatingMask.HasFlag(slot.slotType);
        if (!isUpdatingSlot)
            return false;

        if (slot == player?.inventory.Equip.SecondWeaponSlot)
            return false;

        return true;
    }

    private IEnumerator UpdateEquipAsync()
    {
        foreach (var sa in skeletonAnimations)
        {
            // Each skeleton gets a fresh skin, so parts from earlier equipment do not remain.
            Skin equipsSkin = new Skin("Base");

            EquipBase(equipsSkin, sa);
            // Yielding spreads the skin work for each skeleton over several frames.
            yield return null;

            EquipItems(equipsSkin, sa, currentSlots);
            yield return null;

            RepackAndApply(equipsSkin, sa);

            yield return null;
        }

        busyFlag = false;

        Debug.Log($"spine refresh finish, frame {Time.frameCount}");
    }

    /// <summary>
    /// Lazily creates one empty "Base" skin for each skeleton.
    /// </summary>
    private Dictionary<SkeletonAnimation, Skin> BaseSkins
    {
        get
        {
            if (baseSkins == null)
            {
                baseSkins = new Dictionary<SkeletonAnimation, Skin>(skeletonAnimations.Capacity);

                foreach (var anim in skeletonAnimations)
                {
                    Skin skin = new Skin("Base");
                    baseSkins.Add(anim, skin);
                }
            }

            return baseSkins;
        }
    }

    private void EquipBase(Skin skin, SkeletonAnimation anim)
    {
        var defSet = PlayerProfileController.GetCharacterData(player.charType);

        SkinData[] skinData = defSet.skin.skinItems;

        // Default parts whose clothes type is in this mask are left out, so that worn clothing
        // replaces them.
        ClothesType bannedBaseSkinsMask = GetBannedDefaultSkinsMask();

        foreach (var data in skinData)
        {
            if (bannedBaseSkinsMask.HasFlag(data.type))
                continue;

            // Skin names that this skeleton lacks are skipped.
            Skin s = anim.Skeleton.Data.FindSkin(data.name);
            if (s != null)
                skin.AddSkin(s);
        }
    }

    private void EquipItems(Skin skin, SkeletonAnimation anim, List<InventorySystem.Slot> slots)
    {
        foreach (var slot in slots)
        {
            if (!slot.IsBusy)
                continue;

            if (slot == player?.inventory.Equip.SecondWeaponSlot)
                continue;

            var equip = slot.Item.data as IEquippable;

            if (equip == null)
                continue;

            var itemSkins = equip.SpineSkins;

            foreach (string itemSkin in itemSkins)
            {
                Skin s = anim.Skeleton.Data.FindSkin(itemSkin);
                if (s != null)
                    skin.AddSkin(s);
            }
        }
    }

    private ClothesType GetBannedDefaultSkinsMask()
    {
        ClothesType mask = 0;

        foreach (var slot in currentSlots)
        {
            if (!slot.IsBusy)
                continue;

            if (slot == player?.inventory.Equip.SecondWeaponSlot)
                continue;

            var clothes = slot.Item.data as ClothesData;

            if (clothes == null)
                continue;

            if (!clothes.overrideDefaultSkin)
                continue;

            // Collects the types of all worn clothing marked to override the default skin.
            mask |= clothes.subItemType;
        }       

        return mask;
    }

    private void RepackAndApply(Skin skin, SkeletonAnimation anim)
    {
        anim.Skeleton.SetSkin(skin);
        // Resetting slots makes them take their attachments from the new skin, and Apply poses the
        // current animation on the new skin.
        anim.Skeleton.SetSlotsToSetupPose();
        anim.AnimationState.Apply(anim.Skeleton);
    }

}
