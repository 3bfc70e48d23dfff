using GamePlayEvents;
using Localization;
using UnityEngine;

/// <summary>
/// Anything the player can carry. Every asset lies under Resources "Data" and is found by its asset name (Id)
/// through DataBaseManager; slots hold SlotItems that point at it.
/// </summary>
[CreateAssetMenu(fileName = "ItemName", menuName = "ItemsData/Item")]
public class ItemData : ScriptableObject
{
    [SerializeField] private ItemType type;

    [Header("Описание")]
    public int nameId;
    public int descriptionId;
    public Sprite icon;
    [Tooltip("Спрайт предмета на полу (если пусто - иконка)")]
    public Sprite worldIcon;
    public RarityType rarity = RarityType.Common;

    [Header("Лут")]
    [Tooltip("Типы сундуков, в которых может оказаться предмет")]
    public LootType lootType = LootType.Common;
    [Tooltip("Предмет квестовый: держит комнату, пока его не подняли")]
    public bool isBlocking;

    [Header("Инвентарь")]
    [Tooltip("Слоты экипировки, в которые можно положить предмет")]
    public InventorySlotType slotTypeMask = InventorySlotType.Bag;
    [Tooltip("Персонажи, которые могут использовать предмет")]
    public CharacterType charactersMask = (CharacterType)(-1);
    public int limitItemsInPack = 1;
    public bool isEquipable;
    public bool isUsable;
    [Tooltip("Предмет закрыт до первого поднятия")]
    public bool isLock;

    [Header("Торговля")]
    public bool isSellable = true;
    public int moneySellValue;

    [Tooltip("События при первом поднятии предмета")]
    public GamePlayEvent[] onPickupEvents;

    private bool lockStateSaved;
    private bool lockedAtStart;

    // A weapon assembled at the gun bench is made at run time from a blueprint and parts (see WeaponPartTools)
    [HideInInspector] public bool isComposite;
    [HideInInspector] public string bluePrintId;

    public ItemType Type
    {
        get { return type; }
        set { type = value; }
    }

    public string Id => name;

    public bool IsStackable => limitItemsInPack > 1;

    public virtual string Description => LocalizationManager.GetText(descriptionId);

    /// <summary>
    /// Names of the items this one is made of (the parts of an assembled weapon); saved with the slot.
    /// </summary>
    public virtual string[] GetChildItems()
    {
        return new string[0];
    }

    /// <summary>
    /// Runs the pickup events the first time the profile gets this item.
    /// </summary>
    public void TryRunOnPickupEvents(PlayerProfileData profile)
    {
        if (onPickupEvents == null || onPickupEvents.Length == 0)
        {
            return;
        }
        if (profile != null)
        {
            if (profile.itemsOncePickedUp.Contains(this))
            {
                return;
            }
            profile.itemsOncePickedUp.Add(this);
        }
        foreach (var e in onPickupEvents)
        {
            if (e != null)
            {
                e.Run(this);
            }
        }
    }

    /// <summary>
    /// A locked item opens the first time it is picked up (ItemActionManager.TryAddItem).
    /// </summary>
    public void Unlock()
    {
        if (!lockStateSaved)
        {
            lockedAtStart = isLock;
            lockStateSaved = true;
        }
        isLock = false;
    }

    /// <summary>
    /// Called for every item when a new game starts (DataBaseManager.Restart): the items unlocked during the last
    /// game are locked again.
    /// </summary>
    public virtual void Reset()
    {
        if (lockStateSaved)
        {
            isLock = lockedAtStart;
            lockStateSaved = false;
        }
    }
}
