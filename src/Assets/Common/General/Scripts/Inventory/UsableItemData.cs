using System.Collections.Generic;
using GamePlayEvents;
using UnityEngine;

/// <summary>
/// A consumable (aid kit, grenade, map...): its effects run when it is used from a slot or belt
/// (EffectsManager.ResolveOnUseEffects) or, for OnPickUp effects, when it is picked up.
/// </summary>
[CreateAssetMenu(fileName = "ItemName", menuName = "ItemsData/UsableItem")]
public class UsableItemData : ItemData
{
    [Header("Использование")]
    public EffectContainer[] effects = new EffectContainer[0];

    [Tooltip("При поднятии запускаются события использования вместо добавления в инвентарь")]
    public bool isUsePickUpGameplayEvents;
    public List<GamePlayEvent> onUseEvents = new List<GamePlayEvent>();

    [Tooltip("Текст над персонажем при использовании (0 - нет)")]
    public int bubbleTextID;

    [Tooltip("Предмет не тратится при использовании")]
    public bool isNotDestroyOfUse;

    public int effectsCount => effects == null ? 0 : effects.Length;

    public UsableItemData()
    {
        Type = ItemType.UsableItem;
        isUsable = true;
    }
}
