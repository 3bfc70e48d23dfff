/*
 * Validates weapon parts against a blueprint, assembles a weapon asset by layering part parameters
 * onto a shared blank weapon, and formats localized stat, rarity and device text for display. A
 * weapon's stats come from MergeWeaponPartsParams, which applies each part in array order onto a
 * copy of the base parameters, adding, replacing or OR-ing each stat as its case says. The
 * settings asset is loaded lazily into a static field by the lookup helpers, and
 * GetWeaponFromParts relies on GunPropsByType having loaded it first. A static slot at the end
 * lets one parameter set be copied and pasted elsewhere.
 */
using System;
using System.Collections.Generic;
using Localization;
using UnityEngine;

public static class WeaponPartTools
{
    /// <summary>
    /// Loaded on first use from Resources by GunPropsByType, Rarity2BPColor or WeaponType2BPIcons
    /// and then shared by every static method here.
    /// </summary>
    private static WeaponsSettings gunSettings;

    /// <summary>
    /// Localization ids for stat labels; GetParamsDescription reads them by index, so the order
    /// must stay in step with the trailing comment.
    /// </summary>
    private static readonly int[] statsIDs = new int[]
    {
        619, 645, 620, 621, 622, 643, 644
    }; // моним%, урон, тип пули, вместимость, скор. перезарядки, разброс, дальность
    
    /// <summary>
    /// Localization ids for built-in device lines, read by index in GetDevicesDescription.
    /// </summary>
    private static readonly int[] devicesIDs = new int[]
    {
        646, 647, 648
    };
        
    /// <summary>
    /// Localization id of the format template used for every stat line, filled with the label as
    /// the first argument and the value as the second.
    /// </summary>
    private static readonly int blankID = 623;
    
    /// <summary>
    /// A part set fits only if each part matches the blueprint's subtype (or is universal), sits in
    /// an allowed slot, meets the rarity rule, and together the non-Additional parts fill exactly
    /// the allowed non-Additional slots.
    /// </summary>
    public static bool CanAssembleWeaponFromBlueprint(RangedWeaponBlueprint bp, WeaponPart[] parts)
    {
        
        // Slot masks are built by OR-ing flags, so two parts in the same slot count once and do
        // not fail the final comparison.
        RangedWeaponSlotType needSlots = 0;
        RangedWeaponSlotType haveSlots = 0;

        foreach (RangedWeaponSlotType r in Enum.GetValues(typeof(RangedWeaponSlotType)))
        {
            // Additional slots are optional and left out of both masks, so any number of extra
            // parts, including none, still passes.
            if(r == RangedWeaponSlotType.Additional )
                continue;
            if(bp.allowSlotsMask.HasFlag(r))
                haveSlots |= r;
        }

        foreach (var p in parts)
        {
            if(!p.universal && !p.subtypeMask.HasFlag(bp.weaponSubType))
                return false;
            
            if(!bp.allowSlotsMask.HasFlag(p.partType))
                return false;
            
            // The main part must match the blueprint rarity exactly; other non-universal parts may
            // be equal or lower by enum order, and universal parts skip the rarity check.
            if (p.partType == RangedWeaponSlotType.Main)
            {
                if (p.rarity != bp.rarity)
                    return false;
            }
            else
            if (!p.universal && p.rarity > bp.rarity)
                return false;

            if(p.partType != RangedWeaponSlotType.Additional)
                needSlots |= p.partType;
        }

        // Fails when an allowed slot is left empty; for example, a blueprint allowing Main and one
        // other slot with only a Main part gives needSlots of Main against haveSlots of both.
        if(needSlots != haveSlots)
            return false;

        return true;
    }

    /// <summary>
    /// Looks the blueprint up by id and returns false, rather than logging, when the id does not
    /// resolve to a RangedWeaponBlueprint.
    /// </summary>
    public static bool CanAssembleWeaponFromBlueprint(string recipeId, WeaponPart[] parts)
    {
        var wpbp = DataBaseManager.GetItem(recipeId) as RangedWeaponBlueprint;

        if (wpbp == null)
            return false;

        return CanAssembleWeaponFromBlueprint(wpbp, parts);
    }

    /// <summary>
    /// Returns null with a logged error when no settings entry matches the blueprint's subtype and
    /// rarity or when no part occupies the Main slot; otherwise builds a new WeaponData at runtime.
    /// </summary>
    public static WeaponData GetWeaponFromParts(RangedWeaponBlueprint bp, WeaponPart[] wparts)
    {
        Debug.Log(wparts.Length + " weapon parts");
        // Called before gunSettings is first read, because this lookup performs the lazy load that
        // the merge step below needs.
        var props = GunPropsByType(bp.weaponSubType, bp.rarity);
        if (props == null)
        {
            Debug.LogError("Missing weapon settings for type: " + bp.weaponSubType + " , rarity: " + bp.rarity);
            return null;
        }
        WeaponPart mainPart = null;
        // The first Main part found supplies the icon; any later Main parts still contribute their
        // stats to the merge.
        for(int i =0; i < wparts.Length; i++)
            if (wparts[i].partType == RangedWeaponSlotType.Main)
            {
                mainPart = wparts[i];
                break;
            }

        if (mainPart == null)
        {
            Debug.LogError("Missing main part for " + bp.name);
            return null;
        }

        // Stats start from the blank weapon in the settings asset and are then changed by each
        // part in order.
        var wparams = MergeWeaponPartsParams(gunSettings.weaponBlank.weaponParams, wparts);
        var wd = ScriptableObject.CreateInstance<WeaponData>();
        wd.Type = ItemType.Weapon;
        wd.isSellable = true;
        wd.isEquipable = true;
        wd.isComposite = true;
        wd.isUsable = false;
        wd.isLock = false;
        wd.limitItemsInPack = 1;
        wd.slotTypeMask = InventorySlotType.Weapon;
        wd.weaponParams = wparams;
        wd.parts = wparts;
        wd.icon = mainPart.resultIco;
        // Name and rarity come from the settings entry for this subtype and rarity, not from the
        // parts.
        wd.nameId = props.nameId;
        
        wd.rarity = props.rarity;
        wd.bluePrintId = bp.Id;
        
        return wd;
    }

    /// <summary>
    /// Ids that do not resolve to a part are dropped before assembly, so the weapon may be built
    /// from fewer parts than were listed.
    /// </summary>
    public static WeaponData GetWeaponFromParts(string recipeId, string[] parts)
    {
        var parsdb = Strings2WeaponParts(parts);
        var bluep = (RangedWeaponBlueprint)DataBaseManager.GetItem(recipeId);
        if (bluep == null)
        {
            Debug.LogError("Missing weapon blueprint asset " + recipeId);
            return null;
        }
        return GetWeaponFromParts(bluep, parsdb);
    }

    /// <summary>
    /// Keeps the input order and skips any name whose lookup returns null, so the result can be
    /// shorter than the input.
    /// </summary>
    private static WeaponPart[] Strings2WeaponParts(string[] names)
    {
        var result = new List<WeaponPart>();
        foreach (var name in names)
        {
            var wp = (WeaponPart)DataBaseManager.GetItem(name);
            if(wp == null)
                continue;
            result.Add(wp);
        }

        return result.ToArray();
    }
    
    public static RangedWeaponParams MergeWeaponPartsParams(RangedWeaponParams originalParams, String[] weaponParts)
    {
        return MergeWeaponPartsParams(originalParams, Strings2WeaponParts(weaponParts));
    }
    
    /// <summary>
    /// Each part changes only the stats flagged in its statsMask, and later parts act on what
    /// earlier ones left, so part order affects the result.
    /// </summary>
    public static RangedWeaponParams MergeWeaponPartsParams(RangedWeaponParams originalParams, WeaponPart[] weaponParts)
    {
        // All writes go to the object returned by GetParamsCopy, never to the originalParams
        // reference itself.
        var origClone = originalParams.GetParamsCopy();
        foreach (var part in weaponParts)
        {
            var partParams = part.weaponParams;
            foreach (WeaponStatType stat in Enum.GetValues(typeof(WeaponStatType)))
            {
                if(part.statsMask.HasFlag(stat))
                    switch (stat)
                    {
                        case WeaponStatType.ReloadType:
                            // A replacement rather than a sum, so the last part flagged for
                            // ReloadType decides the value.
                            origClone.reloadType = partParams.reloadType;
                            break;
                        case WeaponStatType.MagazineSize:
                            origClone.magazineSize += partParams.magazineSize;
                            break;
                        case WeaponStatType.ReloadTime:
                            origClone.reloadTime += partParams.reloadTime;
                            // Clamped after each part, so order matters: base 1 with parts -2 then
                            // +1 gives 0 then 1, while +1 then -2 gives 2 then 0.
                            if(origClone.reloadTime < 0 )
                                origClone.reloadTime = 0;
                            break;
                        case WeaponStatType.Flashlight:
                            origClone.flashlightActive |= partParams.flashlightActive;
                            break;
                        case WeaponStatType.AutoReload:
                            origClone.autoReload |= partParams.autoReload;
                            break;
                    }
            }
            // Attack entries are matched by attackType; a part carrying a type the base lacks adds
            // a new entry, even when none of its attack stats are flagged.
            foreach (var wpAttackParams in partParams.attackParams)
            {
                var origAttackParams = origClone.attackParams.Find(x => x.attackType == wpAttackParams.attackType);
                if (origAttackParams == null)
                {
                    origAttackParams = new RangedWeaponAttackParams()
                    {
                        attackType = wpAttackParams.attackType,
                    };
                    origClone.attackParams.Add(origAttackParams);
                }
                foreach (WeaponStatType stat in Enum.GetValues(typeof(WeaponStatType)))
                {
                    if(part.statsMask.HasFlag(stat))
                        switch (stat)
                        {
                            case WeaponStatType.BulletPrefab:
                                origAttackParams.bulletPrefab = wpAttackParams.bulletPrefab;
                                break;
                            case WeaponStatType.BulletType:
                                origAttackParams.bulletType = wpAttackParams.bulletType;
                                break;
                            case WeaponStatType.ShellPrefab:
                                origAttackParams.shellPrefab = wpAttackParams.shellPrefab;
                                break;
                            case WeaponStatType.ShootSound:
                                origAttackParams.shootSounds = wpAttackParams.shootSounds;
                                break;
                            case WeaponStatType.Accuracy:
                                // Dispersion is summed and then clamped to 0..360 after each part,
                                // so a large negative modifier stops at 0 rather than going below
                                // it.
                                float newAngle = origAttackParams.dispersionAngle + wpAttackParams.dispersionAngle;
                                origAttackParams.dispersionAngle = Mathf.Clamp(newAngle, 0, 360);
                                break;
                            case WeaponStatType.ProjectileAmount:
                                origAttackParams.projectileAmount += wpAttackParams.projectileAmount;
                                break;
                            case WeaponStatType.ProjectileSpeed:
                                origAttackParams.projectileSpeed += wpAttackParams.projectileSpeed;
                                break;
                            case WeaponStatType.RateOfFire:
                                origAttackParams.atkSpeed += wpAttackParams.atkSpeed;
                                break;
                            case WeaponStatType.ShotRange:
                                origAttackParams.shotRange += wpAttackParams.shotRange;
                                break;
                            case WeaponStatType.Damage:
                                // Damage and special-effect lists are appended, so entries from
                                // the base and every part all stay in the result.
                                origAttackParams.allDamage.AddRange(wpAttackParams.allDamage);
                                break;
                            case WeaponStatType.SpecialEffects:
                                origAttackParams.specialEffects.AddRange(wpAttackParams.specialEffects);
                                break;
                            case WeaponStatType.TrajectoryType:
                                // An existing trajectory whose enum value is 2 or more is not
                                // replaced by one whose value is 0 or 1; for example, current 2
                                // with incoming 1 stays 2, while current 1 with incoming 0 becomes
                                // 0.
                                if((int)origAttackParams.bulletTrajectory > 1 &&
                                   (int)wpAttackParams.bulletTrajectory < 2)
                                    break;
                                origAttackParams.bulletTrajectory = wpAttackParams.bulletTrajectory;
                                break;
                            case WeaponStatType.PreloadTime:
                                origAttackParams.preloadTime += wpAttackParams.preloadTime;
                                break;
                        }
                }
            }
        }
        return origClone;
    }

    /// <summary>
    /// Returns the first entry matching both subtype and rarity, or null when none does.
    /// </summary>
    public static WeaponSettingsProps GunPropsByType(RangedWeaponSubtype weaponType, RarityType rarity)
    {
        if (gunSettings == null)
            gunSettings = (WeaponsSettings)Resources.Load("Data/WeaponsSettings");
        return gunSettings.guns.Find(x => x.type == weaponType && x.rarity == rarity);
    }

    /// <summary>
    /// Falls back to white when the settings list has no colour for this rarity.
    /// </summary>
    public static Color Rarity2BPColor(RarityType r)
    {
        if (gunSettings == null)
            gunSettings = (WeaponsSettings)Resources.Load("Data/WeaponsSettings");
        var bpc = gunSettings.blueprintTemplateColors.Find(x => x.rarity == r);
        if (bpc != null)
            return bpc.color;
        
        return Color.white;
    }

    /// <summary>
    /// Gives a colour name for rich-text tags; any rarity without a case also gets white.
    /// </summary>
    public static string Rarity2ColorName(RarityType r)
    {
        switch (r)
        {
            case RarityType.Common:
                return "white";
            case RarityType.Unusual:
                return "green";
            case RarityType.Rare:
                return "yellow";
            case RarityType.Legendary:
                return "red";
            case RarityType.Unique:
                return "purple";
            default :
                return "white";
        }
    }

    /// <summary>
    /// For Rare, for example, the result is a yellow colour tag wrapping a smaller block glyph and
    /// the localized rarity name.
    /// </summary>
    public static string ColoredRarity(RarityType rar)
    {
        return "<color=\"" + Rarity2ColorName(rar) + "\"><size=80%>█ </size>" + GunRarity2Text(rar)
                           + "</color>";
    }
    public static WeaponTypeBPIcons WeaponType2BPIcons(RangedWeaponSubtype t)
    {
        if (gunSettings == null)
            gunSettings = (WeaponsSettings)Resources.Load("Data/WeaponsSettings");
        // Returns null when no sprite pair is set for the subtype.
        return gunSettings.blueprintTemplateSprites.Find(x => x.type == t);
    }

    /// <summary>
    /// Sums one stat over every part whose mask has it and sets affected when at least one does;
    /// parts with damage 5 and 3 give 8, and no flagged parts give 0 with affected false.
    /// </summary>
    public static float GetMergedStatFromParts(WeaponStatType stat, WeaponPart[] parts, out bool affected)
    {
        float res = 0f;
        affected = false;
        foreach (var p in parts)
        {
            var wpt = p.statsMask;
            if (wpt.HasFlag(stat))
            {
                affected = true;
                res += p.weaponParams.GetParamValueByType(stat);
            }
        }
        return res;
    }

    /// <summary>
    /// Each rarity maps to a fixed localization id; a value with no case passes 0.
    /// </summary>
    public static string GunRarity2Text(RarityType rar)
    {
        int id = 0;
        switch (rar)
        {
            case RarityType.Common:
                id = 583;
                break;
            case RarityType.Unusual:
                id = 584;
                break;
            case RarityType.Rare:
                id = 585;
                break;
            case RarityType.Legendary:
                id = 586;
                break;
            case RarityType.Unique:
                id = 587;
                break;
        }
        return LocalizationManager.GetText(id);
    }

    /// <summary>
    /// Same mapping as for rarity: a fixed id per projectile type, and 0 for any value without a
    /// case.
    /// </summary>
    public static string BulletType2Text(RangedWeaponProjectileType type)
    {
        int id = 0;
        switch (type)
        {
            case RangedWeaponProjectileType.Bullet:
                id = 588;
                break;
            case RangedWeaponProjectileType.Plasma:
                id = 589;
                break;
            case RangedWeaponProjectileType.Electricity:
                id = 590;
                break;
            case RangedWeaponProjectileType.Laser:
                id = 591;
                break;
            case RangedWeaponProjectileType.Rocket:
                id = 592;
                break;
            case RangedWeaponProjectileType.Fire:
                id = 593;
                break;
            case RangedWeaponProjectileType.Acid:
                id = 594;
                break;
            case RangedWeaponProjectileType.Freeze:
                id = 595;
                break;
            case RangedWeaponProjectileType.Antimatter:
                id = 596;
                break;
            case RangedWeaponProjectileType.BlackHole:
                id = 597;
                break;
        }
        return LocalizationManager.GetText(id);
    }

    /// <summary>
    /// The default mask of -1 has every bit set, so every stat line is included unless the caller
    /// narrows the mask.
    /// </summary>
    public static string GetParamsDescription(RangedWeaponParams w, WeaponStatType mask = (WeaponStatType) (-1), bool weapOrMainPart = true)
    {
        var bt = LocalizationManager.GetText(blankID);
        string res = string.Empty;
        // For a full weapon or main part, a first line shows damage multiplied by rate of fire,
        // for example 10 damage at rate 2 gives 20.
        if (weapOrMainPart)
        {
            res += String.Format(bt, LocalizationManager.GetText(statsIDs[0]),
                w.GetParamValueByType(WeaponStatType.Damage) *
                w.GetParamValueByType(WeaponStatType.RateOfFire)) + "\n";
        }
        
        if (mask.HasFlag(WeaponStatType.Damage))
            res += String.Format(bt, LocalizationManager.GetText(statsIDs[1]), 
                "+" + w.GetParamValueByType(WeaponStatType.Damage)) + "\n";
        
        if(mask.HasFlag(WeaponStatType.BulletType))
            res += String.Format(bt, LocalizationManager.GetText(statsIDs[2]), 
                BulletType2Text(w.PrimaryAttack.bulletType)) + "\n";
        
        if(mask.HasFlag(WeaponStatType.MagazineSize))
            res += String.Format(bt, LocalizationManager.GetText(statsIDs[3]), 
                FormatStatSign(Mathf.RoundToInt(w.GetParamValueByType(WeaponStatType.MagazineSize)), weapOrMainPart)) + "\n";
        
        if(mask.HasFlag(WeaponStatType.ReloadTime))
            res += String.Format(bt, LocalizationManager.GetText(statsIDs[4]), 
                FormatStatSign(w.GetParamValueByType(WeaponStatType.ReloadTime), weapOrMainPart)) + "\n";
        
        if(mask.HasFlag(WeaponStatType.Accuracy))
            res += String.Format(bt, LocalizationManager.GetText(statsIDs[5]), 
                FormatStatSign(w.GetParamValueByType(WeaponStatType.Accuracy), weapOrMainPart)) + "\n";
        
        if(mask.HasFlag(WeaponStatType.ShotRange))
            res += String.Format(bt, LocalizationManager.GetText(statsIDs[6]), 
                FormatStatSign(w.GetParamValueByType(WeaponStatType.ShotRange), weapOrMainPart)) + "\n";
        
        return res;
    }

    /// <summary>
    /// Full values print as they are; part modifiers get a "+" only when strictly positive, so 2.5
    /// gives "+2.5", -0.5 gives "-0.5" and 0 gives "0.0".
    /// </summary>
    private static string FormatStatSign(float value, bool weap)
    {
        string val = value.ToString("F1");
        if (weap)
            return val;
        if (value > 0)
            val = "+" + val;
        return val;
    }
    
    /// <summary>
    /// Integer overload used for magazine size, so rounded counts show no decimal place.
    /// </summary>
    private static string FormatStatSign(int value, bool weap)
    {
        string val = value.ToString();
        if (weap)
            return val;
        if (value > 0)
            val = "+" + val;
        return val;
    }

    /// <summary>
    /// Adds one localized line for each built-in device found, in a fixed order; the homing check
    /// looks only at the primary attack.
    /// </summary>
    public static string GetDevicesDescription(RangedWeaponParams w)
    {
        string res = string.Empty;
        if (w.flashlightActive)
            res += LocalizationManager.GetText(devicesIDs[0]) + "\n"; //Встроенный фонарь
        if(w.PrimaryAttack.bulletTrajectory == BulletTrajectoryType.SelfDirected)
            res += LocalizationManager.GetText(devicesIDs[1]) + "\n"; //Самонаводящиеся пули
        if(w.autoReload)
            res += LocalizationManager.GetText(devicesIDs[2]) + "\n"; //Автоперезагрузка
        return res;
    }

    #region StatsCopy

    private static RangedWeaponParams copiedParams;

    /// <summary>
    /// Stores a copy so later changes to the source do not reach the stored set.
    /// </summary>
    public static void CopyParams(RangedWeaponParams p)
    {
        copiedParams = p.GetParamsCopy();
    }

    /// <summary>
    /// Returns a fresh copy on each call so a paste cannot change the stored set; CopyParams must
    /// have been called at least once before this.
    /// </summary>
    public static RangedWeaponParams GetCopiedParams()
    {
        return copiedParams.GetParamsCopy();
    }

    #endregion
}
