/*
 * Implements an interactive altar: when the player uses it, it fires its event, swaps its sprite,
 * applies its effects to the player, may drop one random item into the current room, plays a sound
 * and records altar usage for achievements. Use is the entry point; it marks the altar activated,
 * runs Activate and removes the altar from the minimap. Disable stops further use and suppresses
 * the key hint and outline. The dropped item comes from a pool built from either the special lists
 * or the zone lists. The pool is shuffled, and the first entry that passes the rarity mask, the
 * loot-type mask and its own probability roll is dropped.
 */
using Achievements;
using Sounds;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Altar : MonoBehaviour, IInteractiveItem
{
    [Header("Слоты")]
    [Tooltip("Списки предметов, которые может создать алтарь.")]
    public ChestItemSlot slot;
    public LootType lootTypeMask;
    public ZoneItemsList[] specialLists;

    public AudioClip activationSound;
    public UnityEvent onActivate;
    public Sprite activatedSprite;
    public GlobalEffectsContainer globalEffect;
    public EffectContainer[] effects;

    [HideInInspector]
    public bool isShowOutline = true;

    [HideInInspector]
    public bool isShowKeyHint = true;

    InputKeyHighlighterActivator keyHint;
    SpriteOutline outline;
    /// <summary>
    /// activated is only reported through isActivate; disabled makes Use, ShowInputHint and
    /// ShowOutline do nothing.
    /// </summary>
    bool activated, disabled;

    #region Service section

    private GameObject DroppedItemPrefab
    {
        get
        {
            return ChestItemUtility.DroppableItem;
        }
    }

    ThreadRandom _random = null;
    /// <summary>
    /// Created lazily: the first access seeds the global ThreadRandom from Unity's random, then
    /// builds one instance. That instance is reused for every roll, shuffle, amount randomization
    /// and drop placement.
    /// </summary>
    private ThreadRandom random
    {
        get
        {
            if (_random == null)
            {
                ThreadRandom.SeedGlobal(UnityEngine.Random.Range(int.MinValue, Int32.MaxValue));
                _random = new ThreadRandom();
            }
            return _random;
        }
    }

    #endregion

    #region MonoBehaviour section

    void Awake()
    {
        // If the object has no SpriteOutline, outline stays null and ShowOutline quietly returns.
        outline = GetComponent<SpriteOutline>();
    }


    #endregion

    /// <summary>
    /// Does not set activated, so isActivate can stay false on a disabled altar.
    /// </summary>
    public void Disable()
    {
        disabled = true;
        MiniMap.Instance.RemoveObject(transform);
    }

    /// <summary>
    /// Effects are applied before the item drop, and the usage achievement is marked last.
    /// </summary>
    private void Activate()
    {
        onActivate?.Invoke();
        ChangeSprite();
        SetEffects();
        DropItems();
        PlaySound();
        Achievements.AchievementsController.achievements.useNoAltars.MarkAltarUsage();
    }

    void ChangeSprite()
    {
        if (activatedSprite == null)
        {
            return;
        }

        var spriteRend = GetComponent<SpriteRenderer>();

        if (spriteRend != null)
        {
            spriteRend.sprite = activatedSprite;
        }
    }

    private void SetEffects()
    {
        EffectsManager effectsManager = PlayerManager.instancePlayer.GetEffectManager();
        if (effectsManager == null)
            return;

        foreach (var effectContainer in effects) {
            if (effectContainer != null)
                effectsManager.SetEffect(effectContainer.effectFactory.GetEffect());
        }

        if (globalEffect != null) { 
            effectsManager.SetEffect(globalEffect.GetCopy());
        }

        // Runs after this altar's effects are applied, so a curse it just granted counts toward
        // the all-curses achievement.
        CheckIfCursedByAllAltars();
    }

    private void CheckIfCursedByAllAltars()
    {
        EffectsManager effectsManager = PlayerManager.instancePlayer.GetEffectManager();
        // Returns at the first curse the player lacks. If altarCurses is empty, the loop passes
        // and the achievement unlocks at once.
        foreach (var curse in EffectsManager.altarCurses)
        {
            if (!effectsManager.IsGlobalEffect(curse)) { return; }
        }
        AchievementsController.achievements.getAllAltarCurses.Unlock();
    }

    private void PlaySound()
    {
        SoundManager.Instance.GetAudioSource()
            .SetClip(activationSound)
            .SetType(Sounds.AudioType.SFX)
            .SetPosition(transform.position)
            .Play();
    }

    private void DropItems()
    {
        // A special-list slot with no lists drops nothing, and this return happens before any
        // random value is used.
        if (slot.source == ChestSlotItemSourceType.SpecialList && specialLists.Length < 1) { return; }

        // Drops happen only while the current location is a Room.
        Room room = ZoneManager.Instance.actualLocation as Room;
        if (room == null)
        {
            return;
        }
        List<LootListItem> items = new List<LootListItem>();

        // A single roll against the slot probability decides whether anything drops at all.
        if (!random.Dice(slot.probability)) { return; }

        // A source other than SpecialList or ZoneList leaves the pool empty, so no item is chosen.
        if (slot.source == ChestSlotItemSourceType.SpecialList)
        {
            foreach (var item in specialLists)
            {
                items.AddRange(item.items);
            }
        }
        else if (slot.source == ChestSlotItemSourceType.ZoneList)
        {
            foreach (var item in ZoneManager.Instance.ZoneConfig.zoneConfig.zoneItems)
            {
                items.AddRange(item.items);
            }
        }
        // Filtering uses the lootTypeMask field together with the slot's rarity mask.
        var itemToDrop = GetRandomItemForSlot(slot.rarityMask, lootTypeMask, items);

        if (itemToDrop == null) { return; }

        itemToDrop.RandomizeAmountLoot(random);

        PickableObject pickableObject = Instantiate(DroppedItemPrefab).GetComponent<PickableObject>();
        InventorySystem.SlotItem slotItem = new InventorySystem.SlotItem(itemToDrop.item, itemToDrop.amount);

        pickableObject.Initialize(slotItem, random);

        // Blocking items are registered as quest objects with the zone manager.
        if (itemToDrop.item.isBlocking)
        {
            ZoneManager.Instance.RegisterQuestObject(pickableObject.transform);
        }

        // The item is placed by the helper relative to the altar's position within the current
        // room.
        ItemDroperHelper.DropItems(
            new GameObject[] { pickableObject.gameObject },
            room,
            position,
            random);
    }

    private LootListItem GetRandomItemForSlot(RarityType rarityMask, LootType lootMask, List<LootListItem> allItems)
    {
        if (allItems == null || allItems.Count < 1)
        {
            return null;
        }

        // The shuffle works in place, so the first qualifying entry is random. Each candidate also
        // has to pass its own probability roll, so the method can return null even when matching
        // items exist.
        allItems.Shuffle(random);

        for (int i = 0; i < allItems.Count; i++)
        {
            var item = allItems[i];
            if (item.item != null && rarityMask.HasFlag(item.item.rarity)
                && lootTypeMask.HasFlag(item.item.lootType)
                && random.Dice(item.probability)
                )
            {
                return item;
            }
        }

        return null;
    }


    #region IInteractiveItem interface


    public bool isActivate
    {
        get
        {
            return activated;
        }
    }

    public Vector3 position
    {
        get
        {
            return transform.position;
        }
    }

    public void ShowInputHint(bool isShow)
    {
        if (disabled || keyHint == null)
            return;

        if (isShowKeyHint == false)
            return;

        keyHint.SetActive(isShow);
    }

    public void ShowOutline(bool isShow)
    {
        if (disabled || outline == null)
            return;


        if (isShowOutline == false)
            return;

        outline.SetActive(isShow);
    }

    /// <summary>
    /// The activated flag is set before Activate runs, so isActivate already reads true during the
    /// activation steps.
    /// </summary>
    public void Use(UnitPlayer player)
    {
        if (disabled)
            return;

        activated = true;
        Activate();
        MiniMap.Instance.RemoveObject(transform);
    }

    #endregion
}
