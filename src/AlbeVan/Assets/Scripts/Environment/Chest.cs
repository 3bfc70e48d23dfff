/*
 * Implements a chest that a locally controlled player opens once to spawn loot in the current
 * room. Zone items are filled in beforehand through AddZoneItem or SetZoneItems, and money and
 * intelligence amounts come from public fields. Open shows the open visuals, builds pickable
 * objects from zone items, optional special items, money and intelligence, and falls back to stub
 * items when none were built. It then hands all of them to ItemDroperHelper to be scattered around
 * the chest. FakeOpen gives the open look and state without dropping anything, and ChestItemSlot
 * holds per-slot drop settings.
 */
using System;
using System.Collections.Generic;
using InventorySystem;
using Photon.Pun;
using UnityEngine;
using Sounds;
using UnityEngine.Events;

public class Chest : MonoBehaviour, IInteractiveItem
{
    public bool isShowOutline = true;
    public bool isShowKeyHint = true;
    public Sprite openSprite;
    
    [Header("Слоты")]
    [Tooltip("Слоты для предметов зоны. Также используются для специальных предметов, если стоит галочка Use Slots For Special Items")]
    public ChestItemSlot[] slots;
    
    [Header("Специальные предметы")]
    [Tooltip("Если не стоит галочка Use Slots For Special Items, выпадают независимо от настроек слотов")]
    public LootListItem[] specialItems;
    
    public ZoneItemsList[] specialLists;
    
    [Tooltip("Если установлена - предметы будут выпадать независимо от настроек слотов, иначе будут выпадать из слотов, в которых указано использовать специальные предметы")]
    public bool dropSpecialRegardless;
    
    [Tooltip("Выбрасывать предметы экипировки только если они могут быть использованы открывающим сундук персонажем")]
    public bool equipOnlyForOpener;
    
    [Header("Предметы-заглушки")]
    [Tooltip("Выпадают только если не выпало ни одного предмета от зоны и ни одного специального предмета")]
    public LootListItem[] stubItems;
    
    [Header("События при открытии")]
    [Tooltip("Игровые события при открытии сундука игроком")]
    public GamePlayEvents.GamePlayEvent[] openedEvents;
    
    [Tooltip("Событие при смене состояния сундука на открытое, в том числе при восстановлении сохраненного состояния")]
    public UnityEvent OnOpenState;
    
    [Header("Тип сундука")]
    public RarityType type;
    
    [Header("Маска содержимого от зоны/сектора")]
    [Tooltip("Определяет типы предметов которые могут оказаться в слотах сундука. Не учитывается при распределении специальных предметов по слотам")]
    public LootType lootMask;
    
    /// <summary>
    /// Read only by DropItems; SetZoneItems replaces the whole list, while AddZoneItem appends to
    /// it.
    /// </summary>
    public List<ChestItemData> ZoneItems { get; private set; } = new List<ChestItemData>();
    private GameObject DroppedItemPrefab => ChestItemUtility.DroppableItem;
    
    [Space]
    [Tooltip("Звук открывания")]
    public AudioClip[] openSounds;
    private GameObject moneyPrefab;
    private GameObject intelligencePrefab;
    public Vector2Int zoneIndependentIntelligenceMinMaxDropAmount;
    
    [HideInInspector]
    public int localIndex;
    [HideInInspector]
    public int moneyAmount;
    [HideInInspector]
    public int intelligenceAmount;
    [HideInInspector]
    public bool open;
    [HideInInspector]
    public bool isFakeOpen;
    public Action OnOpen;
    
    private Animator anim;
    private RoomProperty roomProp;
    private SpriteHelper spriteHelper;
    private InputKeyHighlighterActivator keyHint;
    private SpriteOutline outline;
    /// <summary>
    /// Built on the first GetAllSpecialItems call and reused afterwards, so later edits to
    /// specialItems or specialLists are not picked up.
    /// </summary>
    private List<LootListItem> _allSpecialItems;

    private ThreadRandom _random;

    private const float LockableObjsColorChangeTime = 0.25f;

    /// <summary>
    /// Created lazily on first use, reseeding the global ThreadRandom seed from Unity's random at
    /// that moment; InitThreadRandom instead creates the instance without reseeding.
    /// </summary>
    private ThreadRandom random
    {
        get
        {
            if (_random == null)
            {
                ThreadRandom.SeedGlobal(UnityEngine.Random.Range(Int32.MinValue, Int32.MaxValue));
                _random = new ThreadRandom();
            }
            return _random;
        }
    }

    void Awake()
    {
        anim = GetComponent<Animator>();
        roomProp = GetComponent<RoomProperty>();
        spriteHelper = SpriteHelper.AttachTo(gameObject);
        outline = GetComponent<SpriteOutline>();

        if (roomProp != null)
            roomProp.OnDestroy += OnItemDieActions;

        moneyPrefab = ChestItemUtility.money;
        intelligencePrefab = ChestItemUtility.intelligence;
    }

    /// <summary>
    /// Applies an isFakeOpen flag that was set before Start, such as by restored state.
    /// </summary>
    private void Start()
    {
        CheckIsFakeOpen();
    }

    public void InitThreadRandom()
    {
        _random = new ThreadRandom();
    }

    /// <summary>
    /// Sets open before anything else so a repeated Use returns early. Items are dropped before
    /// openedEvents run and before OnOpen fires. Open itself does not check open, so calling it
    /// directly twice drops loot twice.
    /// </summary>
    public void Open(UnitPlayer player = null)
    {
        open = true;
        ShowOpenState();
        DropItems(player);
        foreach (var e in openedEvents)
            if (e != null)
                e.Run(this);

        OnOpen?.Invoke();

        if (openSounds != null && openSounds.Length != 0)
            SoundManager.Instance.GetAudioSource()
                        .SetClip(openSounds)
                        .SetType(Sounds.AudioType.SFX)
                        .SetPosition(transform.position)
                        .Play();

        DeselectQuestObject();
        MiniMap.Instance.RemoveObject(transform);
    }

    /// <summary>
    /// Zone items are added first, then special items when dropSpecialRegardless is set, then
    /// money, then intelligence. Stub items are tried only when none of these produced an object.
    /// </summary>
    void DropItems(UnitPlayer player = null)
    {
        var itemsToDrop = new List<GameObject>();
        
        foreach (var item in ZoneItems)
        {
            var itemData = DataBaseManager.GetItem(item.id);
            
            // Zone items are filtered by their slot's equipOnlyForOpener, not by the chest-level
            // flag.
            if (!CheckCharacterCompatible(item, itemData, player))
                continue;
            
            if (!ItemDroperHelper.CanDropItem(itemData))
                continue;
            
            PickableObject itemDrop = Instantiate(DroppedItemPrefab).GetComponent<PickableObject>();
            
            var slotItem = new SlotItem(itemData, item.amount);
            itemDrop.Initialize(slotItem, random);
            
            if (itemData.isBlocking)
            {
                ZoneManager.Instance.RegisterQuestObject(itemDrop.transform);
            }
            
            itemsToDrop.Add(itemDrop.gameObject);
        }

        if (dropSpecialRegardless)
        {
            AddToDropItems(GetAllSpecialItems().ToArray(), itemsToDrop, player);
        }

        if (moneyAmount > 0)
        {
            var moneyGo = Instantiate(moneyPrefab);
            var money = moneyGo.GetComponent<Money>();
            // The bonus is truncated to int, so moneyAmount 50 with a bonus of 3.7 gives 53. With
            // no player the bonus is skipped.
            money.amount = moneyAmount + (player == null ? 0 : (int)player.playerStatsManager.moneyInfoBonus.Value);
            money.Initialize(null, random);
            itemsToDrop.Add(moneyGo);
        }

        if (intelligenceAmount > 0)
        {
            var intelligenceGo = Instantiate(intelligencePrefab);
            var intelligence = intelligenceGo.GetComponent<Intelligence>();
            // Adds a zone-independent roll and the player's moneyInfoBonus. For example,
            // intelligenceAmount 10, a roll of 2 and a bonus of 1.5 give 13.
            var zoneIndependentIntelligenceDropAmount = random.Range(zoneIndependentIntelligenceMinMaxDropAmount.x, zoneIndependentIntelligenceMinMaxDropAmount.y);
            intelligence.amount = intelligenceAmount + zoneIndependentIntelligenceDropAmount + (player == null ? 0 : (int)player.playerStatsManager.moneyInfoBonus.Value);
            intelligence.Initialize(null, random);
            itemsToDrop.Add(intelligenceGo);
        }

        // Stub items still go through the same probability rolls, so the chest can end up dropping
        // nothing.
        if (itemsToDrop.Count < 1 && stubItems.Length != 0)
        {
            AddToDropItems(stubItems, itemsToDrop, player);
        }

        // Drops are placed only when the current location is a Room; otherwise an error is logged
        // and ItemDroperHelper.DropItems is not called.
        var room = ZoneManager.Instance.actualLocation as Room;
        if (room == null)
        {
            Debug.LogError("Chest: No room found");
            return;
        }
        
        ItemDroperHelper.DropItems(itemsToDrop.ToArray(), room, position, random);
    }

    /// <summary>
    /// Each entry is checked against the chest-level opener filter and
    /// ItemDroperHelper.CanDropItem. Its amount is then randomized and its probability rolled, and
    /// only entries that pass every step are spawned.
    /// </summary>
    void AddToDropItems(LootListItem[] items, List<GameObject> itemsToDrop, UnitPlayer player)
    {
        foreach (var item in items)
        {
            if (!CheckCharacterCompatible(item.item, player))
                continue;
            
            if (!ItemDroperHelper.CanDropItem(item.item))
                continue;
            
            // The amount is randomized before the dice roll, so entries that fail the roll still
            // use up a random draw and change the sequence that follows.
            item.RandomizeAmountLoot(random);
            
            if (!random.Dice(item.probability))
                continue;

            PickableObject itemDrop = Instantiate(DroppedItemPrefab).GetComponent<PickableObject>();

            var slotItem = new SlotItem(item.item, item.amount);
            itemDrop.Initialize(slotItem, random);
            
            if (item.item.isBlocking)
            {
                ZoneManager.Instance.RegisterQuestObject(itemDrop.transform);
            }
            
            itemsToDrop.Add(itemDrop.gameObject);
        }
    }

    /// <summary>
    /// Returns null when stubItems is null or empty.
    /// </summary>
    public LootListItem GetRandomStubItem()
    {
        if (stubItems == null || stubItems.Length < 1)
            return null;

        return stubItems[random.Range(0, stubItems.Length)];
    }

    /// <summary>
    /// OnOpenState fires even for a visually damaged chest, where the visual change is skipped. An
    /// Animator "Open" trigger takes priority; the openSprite swap is used only when there is no
    /// Animator.
    /// </summary>
    private void ShowOpenState()
    {
        OnOpenState?.Invoke();

        if (roomProp != null && roomProp.IsVisuallyDamaged)
            return;
        if (anim != null)
            anim.SetTrigger("Open");
        else
        {
            var sr = GetComponent<SpriteRenderer>();
            if (sr != null && openSprite != null)
                sr.sprite = openSprite;
        }
    }

    protected void ShowLocked()
    {
        spriteHelper.SetColor(Color.red, LockableObjsColorChangeTime);
    }

    public void ShowInputHint(bool isShow)
    {
        if (keyHint == null || !isShowKeyHint)
            return;
        keyHint.SetActive(isShow);
    }

    public void ShowOutline(bool isShow)
    {
        if (outline == null || !isShowOutline) return;
        outline.SetActive(isShow);
    }

    /// <summary>
    /// Only the local controller opens the chest. Other peers are informed through the ChestOpened
    /// event, which carries the object guid and room number.
    /// </summary>
    public virtual void Use(UnitPlayer player)
    {
        if (!player.IsControlledLocally)
            return;
        
        if (open)
            return;

        Open(player);

        if (ZoneManager.IsMultiplayer)
        {
            var ggo = GetComponent<RoomObjectGuid>();
            var room = ZoneManager.Instance.actualLocation as Room;
            // The event is sent only when both a RoomObjectGuid and a Room location exist;
            // otherwise other peers are not notified.
            if (ggo != null && room != null)
                PUN2Controller.Instance.RaiseEvent(PUN2CustomEvents.ChestOpened,
                    new ObjLocation(ggo.guidObj, room.Number));
        }
    }

    public bool isActivate
    {
        get { return open; }
    }

    public Vector3 position
    {
        get { return transform.position; }
    }

    private void DeselectQuestObject()
    {
        var item = GetComponent<RoomItem>();
        if (item == null)
            return;
        item.ToggleQuestObject(false);
    }

    public void FakeOpen()
    {
        isFakeOpen = true;
        CheckIsFakeOpen();
    }

    /// <summary>
    /// Unlike Open, this drops no items, runs no openedEvents and does not invoke OnOpen.
    /// </summary>
    public void CheckIsFakeOpen()
    {
        if (!isFakeOpen)
            return;
        
        ShowOpenState();
        open = true;
        MiniMap.Instance.RemoveObject(transform);
    }

    public void AddZoneItem(ChestItemData item, bool stackable = false)
    {
        ZoneItems.Add(item);
    }

    public void SetZoneItems(ChestItemData[] items)
    {
        ZoneItems = new List<ChestItemData>(items);
    }

    /// <summary>
    /// Special items come first, followed by each list's items in order.
    /// </summary>
    public List<LootListItem> GetAllSpecialItems()
    {
        if (_allSpecialItems == null)
        {
            _allSpecialItems = new List<LootListItem>(specialItems);
            foreach (var itemsList in specialLists)
            {
                _allSpecialItems.AddRange(itemsList.items);
            }
        }

        return _allSpecialItems;
    }

    private void OnItemDieActions()
    {
    }
    
    /// <summary>
    /// With no player every item passes. An item whose slotIdx is beyond slots also passes, for
    /// example slotIdx 5 with 3 slots. Otherwise the slot's equipOnlyForOpener flag decides whether
    /// charactersMask must contain the player's charType.
    /// </summary>
    private bool CheckCharacterCompatible(ChestItemData data, ItemData item, UnitPlayer player)
    {
        if (player == null)
            return true;

        if (data.slotIdx < slots.Length)
        {
            if (!slots[data.slotIdx].equipOnlyForOpener)
                return true;
        
            return item.charactersMask.HasFlag(player.charType);
        }

        return true;
    }
    
    /// <summary>
    /// Used for special and stub items; depends on the chest-level equipOnlyForOpener rather than
    /// any slot.
    /// </summary>
    private bool CheckCharacterCompatible(ItemData item, UnitPlayer player)
    {
        if (player == null || !equipOnlyForOpener)
            return true;

        return item.charactersMask.HasFlag(player.charType);
    }
}

/// <summary>
/// Serializable so each slot's settings can be edited in the Inspector as an element of
/// Chest.slots.
/// </summary>
[Serializable]
public class ChestItemSlot
{
    [Tooltip("Вероятность выпадения предмета в слоте")]
    [Range(0, 100)]
    public int probability;
    [Tooltip("Возможная редкость предмета в слоте")]
    public RarityType rarityMask;
    [Tooltip("Откуда брать предметы: Zone - список предметов зоны, Special List - все специальные предметы этого сундука")]
    public ChestSlotItemSourceType source;
    [Tooltip("Выбрасывать предметы экипировки только если они могут быть использованы открывающим сундук персонажем")]
    public bool equipOnlyForOpener;
}
