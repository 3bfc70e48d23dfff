/*
 * Turns a dropped item into something the player can pick up. Initialize fills the item view,
 * gives the object a guid and colours the outline by rarity. While the object is enabled, it
 * follows the current player's highlight event to show or hide that outline. Use sends the item to
 * quest items, blueprints or the inventory, and calls OnPickedUp only when that succeeds.
 * OnPickedUp runs the pickup effects, frees the object's area on the location's pickable map, and
 * in multiplayer rooms raises an ObjPicked event. The picked flag blocks a second pickup and stops
 * hint and outline requests.
 */
using System;
using UnityEngine;
using Sounds;
using Localization;
using Perks;
using BlueprintFlow.BlueprintData;
using InventorySystem;
using Random = UnityEngine.Random;

/// <summary>
/// Behaves as an interactive item and also answers sprite order updates.
/// </summary>
public class PickableObject : DroppableObject, IInteractiveItem, IOnUpdateSpriteOrder
{
    /// <summary>
    /// Initialize always sets this to Item; subclasses may set other values.
    /// </summary>
    public PickableItemData.TypeItem Type { get; protected set; }

    /// <summary>
    /// The bounds of this renderer give the rectangle that is released on the location's
    /// PickableMap when the object is destroyed.
    /// </summary>
    [Header("Настройки PickableObject")]
    public Renderer mainRend;
    /// <summary>
    /// Spawned at pickup with its start colour taken from the outline, then destroyed after 5
    /// seconds.
    /// </summary>
    public GameObject pickUpParticles;
    /// <summary>
    /// Handed to the sound manager as the clip set for the pickup sound.
    /// </summary>
    public AudioClip[] pickUpSounds;

    public Color particlesColor = Color.white;

    /// <summary>
    /// Optional; ShowInputHint does nothing when it is null.
    /// </summary>
    public InputKeyHighlighterActivator keyHint;
    public SpriteOutline outline;
    /// <summary>
    /// Holds the SlotItem; nearly every method reads itemObj.item.data, so it must be initialized
    /// first.
    /// </summary>
    public InventoryItemObject itemObj;

    /// <summary>
    /// Set by the first OnPickedUp and cleared only by SetCanPickAgain; isActivate reports it.
    /// </summary>
    protected bool picked;
    private bool descriptionInited;
    /// <summary>
    /// Makes the perk resource multiplier apply once, even when Use is called again after a failed
    /// inventory add.
    /// </summary>
    private bool resourceMultiplierApplied;

    /// <summary>
    /// Sent in ObjLocation so other clients can identify this object; set by Initialize or SetGuid.
    /// </summary>
    public Guid guid;

    #region Initialize

    /// <summary>
    /// Must run before Use or ShowOutline, because both read the item data assigned here.
    /// </summary>
    public virtual void Initialize(SlotItem slotItem, ThreadRandom random = null)
    {
        Type = PickableItemData.TypeItem.Item;
        itemObj.item = slotItem;
        itemObj.Initialize();

        // With a ThreadRandom the guid comes from that generator instead of Guid.NewGuid, so it is
        // derived from the generator's state.
        if(random != null)
        {
            guid = random.SeededGuid();
        }
        else
        {
            guid = Guid.NewGuid();
        }

        // This colour is read again by OnPickedUp to tint the pickup particles.
        outline.SetColor(ColorHelper.Rarity2Color(itemObj.item.data.rarity));
    }
    #endregion

    #region MonoBehaviour
    /// <summary>
    /// Subscribe reads PlayerManager.instancePlayer directly, so a player must exist when the
    /// object is enabled.
    /// </summary>
    private void OnEnable()
    {
        Subscribe();
        PlayerManager.OnPlayerDisabled += Unsubscribe;
        PlayerManager.OnPlayerChanged += OnPlayerChangedActions;
    }

    private void OnDisable()
    {
        Unsubscribe();
        PlayerManager.OnPlayerDisabled -= Unsubscribe;
        PlayerManager.OnPlayerChanged -= OnPlayerChangedActions;
    }

    /// <summary>
    /// Repeats the OnDisable removals; removing a handler that is not attached does nothing in C#.
    /// </summary>
    private void OnDestroy()
    {
        Unsubscribe();
        PlayerManager.OnPlayerDisabled -= Unsubscribe;
        PlayerManager.OnPlayerChanged -= OnPlayerChangedActions;
    }
    #endregion

    #region Callback

    /// <summary>
    /// Attaches SetHighlight to the newly current player; nothing here detaches it from the
    /// previous player.
    /// </summary>
    private void OnPlayerChangedActions()
    {
        Subscribe();
    }

    private void Subscribe()
    {
        PlayerManager.instancePlayer.OnHighlightChanged += SetHighlight;
    }

    private void Unsubscribe()
    {
        PlayerManager.instancePlayer.OnHighlightChanged -= SetHighlight;
    }
    #endregion

    /// <summary>
    /// Forwards to the virtual ShowOutline so subclasses can change how highlighting looks.
    /// </summary>
    private void SetHighlight(bool active)
    {
        ShowOutline(active);
    }

    /// <summary>
    /// Runs once per picked cycle. With destroyPicked false the object stays in the scene but still
    /// counts as picked.
    /// </summary>
    public virtual void OnPickedUp(bool destroyPicked = true)
    {
        if (picked) return;
        picked = true; 
        
        if(itemObj != null)
        {
            // Blocking items were registered as quest objects in the zone, so they are
            // unregistered on pickup.
            if (itemObj.item.data.isBlocking)
            {
                ZoneManager.Instance.UnregisterQuestObject(transform);
            }

            if (itemObj.item.data.onPickupEvents != null)
            {
                itemObj.item.data.TryRunOnPickupEvents(PlayerProfileController.Profile);
            }
            
            string text = LocalizationManager.GetText(itemObj.item.data.nameId);
            // For example, an amount of 3 appends " x3" to the localized name.
            if (itemObj.item.amount > 1) text += " x" + itemObj.item.amount;

            var camera = Camera.main;

            // For a blueprint, the text gets localized prefix 703 and a notification appears for
            // each result item. The blueprint is marked found before UnlockIfAllFound runs, so the
            // current blueprint counts toward completion.
            if(itemObj.item.data.Type == ItemType.ItemBlueprint)
            {
                text = $"{LocalizationManager.GetText(703)} {text}";

                DisplayBlueprintNotification();

                Achievements.AchievementsController.achievements.findAllBlueprints.MarkBlueprintAsFound(itemObj.item.data.Id);
                Achievements.AchievementsController.achievements.findAllBlueprints.UnlockIfAllFound();
            }

            // Clothes feed the artist objects achievement in the same mark-then-check order.
            if (itemObj.item.data.Type == ItemType.Clothes)
            {
                Achievements.AchievementsController.achievements.findAllArtistObjects.MarkObjectAsFound(itemObj.item.data.Id);
                Achievements.AchievementsController.achievements.findAllArtistObjects.UnlockIfAllFound();
            }

            GameUIMessages.DisplayBubbleText(text, gameObject.transform.position, camera);

            SoundManager.Instance.
                GetAudioSource().SetClip(pickUpSounds).
                SetType(AudioType.SFX).
                SetPosition(transform.position).Play();
        }
        
        // Particles are spawned even when itemObj is null, because this block sits outside the
        // itemObj check.
        var particles = Instantiate(pickUpParticles, transform.position, Quaternion.identity);
        var main = particles.GetComponent<ParticleSystem>().main;
        main.startColor = outline.color;
        Destroy(particles, 5f);

        // The map rectangle is released before Destroy, while mainRend still exists and its bounds
        // are valid.
        if (destroyPicked)
        {
            ZoneManager.Instance.actualLocation.PickableMap.ReleaseRect(mainRend.bounds.min, mainRend.bounds.max);

            MiniMap.Instance.RemoveObject(gameObject.transform);
            Destroy(gameObject);
        }

        // The event is raised only when the current location is a Room, since the room number is
        // part of the payload.
        if (ZoneManager.IsMultiplayer)
        {
            var room = ZoneManager.Instance.actualLocation as Room;
            if (room != null)
            {
                PUN2Controller.Instance.RaiseEvent(PUN2CustomEvents.ObjPicked,
                    new ObjLocation(guid, room.Number));
            }
        }
    }

    /// <summary>
    /// Re-arms OnPickedUp, ShowInputHint and ShowOutline after a pickup that did not destroy the
    /// object.
    /// </summary>
    public void SetCanPickAgain()
    {
        picked = false;
    }

    public void ShowInputHint(bool isShow)
    {
        if (keyHint == null) return;
        if (picked)
        {
            return;
        }

        keyHint.SetActive(isShow);
    }

    /// <summary>
    /// Passes the item's nameId along with the state; it does nothing once the object is picked.
    /// </summary>
    public virtual void ShowOutline(bool isShow)
    {
        if(picked)
        {
            return;
        }

		outline.SetActive(isShow, GetItemData().nameId);
	}

    public virtual void Use(UnitPlayer player)
    {
        // Only the locally controlled player acts; calls for remote players return at once.
        if (!player.IsControlledLocally) return;

        var data = itemObj.item.data;

        // Проверка характерстики игрока о множителе ресурса
        float multiplier;
        // Truncated toward zero: an amount of 5 with multiplier 1.5 gives (int)7.5 = 7.
        if (!resourceMultiplierApplied && (data.lootType is LootType.Resources)
            && PlayerProfileController.Profile.perksSaveData.TryGetPerkMultiplier(UnitStat.ResourcesDropMultiplayer, out multiplier))
        {
            itemObj.item.amount = (int) (itemObj.item.amount * multiplier);
            resourceMultiplierApplied = true;
        }

        Debug.Log($"Picked {itemObj.item.amount} {data.name}, " +
                  $"type is {data.Type}");
        // Quest items and blueprints are always picked up. Other types are picked up only if
        // TryAddItem succeeds; otherwise localized message 63 appears, and the object stays
        // unpicked so it can be tried again.
        switch (data.Type)
        {
            case ItemType.QuestItem:
                PlayerInventoryManager.AddQuestItem(itemObj.item);
                OnPickedUp();
                break;
            
            case ItemType.ItemBlueprint:
            case ItemType.WeaponBlueprint:
                PlayerProfileController.AddBlueprint(data.Id, data.Type);
                OnPickedUp();
                break;

            default:
                if (ItemActionManager.TryAddItem(itemObj.item))
                {
                    OnPickedUp();
                }
                else // При попытки сбора предмета и полном инвентаре в логе просто пишется, что собран предмет
                {
                    var camera = Camera.main;
                    GameUIMessages.DisplayBubbleText(LocalizationManager.GetText(63), gameObject.transform.position, camera);
                }
                break;
        }
    }

    #region Implementation of interfaces

    public Vector3 position => transform.position;

    /// <summary>
    /// True once the object has been picked, until SetCanPickAgain.
    /// </summary>
    public bool isActivate => picked;

    #endregion

    /// <summary>
    /// Empty on purpose for this class, so OnUpdateSpriteOrder has no effect unless a subclass
    /// overrides AnimEnd.
    /// </summary>
    protected override void AnimEnd()
    {
    }

    public void OnUpdateSpriteOrder()
    {
        AnimEnd();
    }

    /// <summary>
    /// Returns null when itemObj is missing; callers that read nameId need it to be set.
    /// </summary>
    public ItemData GetItemData()
    {
        if (itemObj != null)
        {
            return itemObj.item.data;
        }
        return null;
    }

    /// <summary>
    /// The Guid string constructor throws FormatException for text that is not a valid guid.
    /// </summary>
    public void SetGuid(string guidString)
    {
        guid = new Guid(guidString);
    }
    
    /// <summary>
    /// Casts the data to ItemBlueprint and shows one line for each result item, made of localized
    /// text 770 and the result's name in quotes.
    /// </summary>
    private void DisplayBlueprintNotification()
    {
		string blueprintNotification = LocalizationManager.GetText(770);
        ItemBlueprint item = itemObj.item.data as ItemBlueprint;
        foreach (var resultsItemList in item.resultItems)
        {
            GameUIMessages.DisplayText(blueprintNotification + " \"" + LocalizationManager.GetText(resultsItemList.item.nameId) + "\"", Color.white);
        }
    }
}
