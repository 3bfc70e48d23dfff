/*
 * A selectable button for one weapon blueprint in the bench's recipe list. Init fills its text,
 * icon, background and rarity tint from the blueprint, stores the selection callback and fixes its
 * FilterType from the weapon subtype. Gaining UI selection shows the highlight and invokes the
 * callback; losing it hides the highlight.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;


public class UIWeaponBlueprintTemplate : Button
{
    public UIText desc;
    public Image ico;
    public Image back;
    public Image select;
    public CanvasGroup canvas;


    public ItemFilterType FilterType { get; private set; }

    private bool _selected;
    /// <summary>
    /// The setter toggles the select image together with the stored flag.
    /// </summary>
    public bool Selected
    {
        set
        {
            select.enabled = value;
            _selected = value;
        }
        get
        {
            return _selected;
        }
    }

    private Action<UIWeaponBlueprintTemplate> OnSelectedAction;

    public string Id { get; private set; }
    public RangedWeaponBlueprint Task { get; private set; }

    public void Init(RangedWeaponBlueprint bp, Action<UIWeaponBlueprintTemplate> onSelect)
    {
        Id = bp.Id;
        desc.text = Localization.LocalizationManager.GetText(bp.descriptionId);

        var bps = WeaponPartTools.WeaponType2BPIcons(bp.weaponSubType);

        if(bps != null)
        {
            ico.sprite = bps.ico;
            back.sprite = bps.back;
        }


        // The rarity tint is applied even when no icon pair was found.
        ico.color = WeaponPartTools.Rarity2BPColor(bp.rarity);

        Task = bp;
        OnSelectedAction = onSelect;
        Selected = false;

        FilterType = GetFilterType();
    }

    public void Run()
    {
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        Selected = true;

        // The callback fires only once Init has set Task.
        if(Task != null)
        {
            OnSelectedAction?.Invoke(this);
        }


    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        Selected = false;
    }

    /// <summary>
    /// Used by the bench to mark the chosen recipe: alpha 1 when lit, 0.5 otherwise.
    /// </summary>
    public void SetBright(bool b)
    {
        canvas.alpha = b ? 1 : 0.5f;
    }

   

    private ItemFilterType GetFilterType()
    {

        switch (Task.weaponSubType)
        {
            case RangedWeaponSubtype.Machinegun: return ItemFilterType.Machinegun;
            case RangedWeaponSubtype.Pistol: return ItemFilterType.Pistol;
            case RangedWeaponSubtype.Rifle: return ItemFilterType.Rifle;
            case RangedWeaponSubtype.Heavy: return ItemFilterType.Heavy;
            // Unlisted subtypes fall back to Rifle, so no template ever gets the Special filter.
            default: return ItemFilterType.Rifle;
        }
    }

}
