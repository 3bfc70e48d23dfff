using System.Collections.Generic;
using InventorySystem;
using UnityEngine;

/// <summary>
/// The inventories of the current profile: each character's equipment and bag, the base storage (with its crafting
/// resources) and the quest storage. They are built from the profile on first use, kept until a zone starts
/// (ResetCacheAllInventory), and written back to the profile by the Set/Save methods before the game is saved.
/// </summary>
public static class PlayerInventoryManager
{
    public const string PlayerSettingsPath = "Data/Inventory/PlayerInventorySettings";
    public const string StorageSettingsPath = "Data/Inventory/StorageSettings";

    private static readonly Dictionary<CharacterType, PlayerInventorySystem> inventories = new Dictionary<CharacterType, PlayerInventorySystem>();
    private static StorageInventory storage;
    private static StorageInventory questStorage;

    /// <summary>
    /// Loaded on every access. A missing asset is logged and gives null.
    /// </summary>
    private static InventorySlotsSettings PlayerSettings => LoadSettings(PlayerSettingsPath);

    private static InventorySlotsSettings StorageSettings => LoadSettings(StorageSettingsPath);

    private static InventorySlotsSettings LoadSettings(string path)
    {
        var settings = Resources.Load<InventorySlotsSettings>(path);
        if (settings == null)
        {
            Debug.LogError("Inventory settings not found: " + path);
        }
        return settings;
    }

    /// <summary>
    /// The inventory of the player's character, made from the profile the first time it is asked for.
    /// </summary>
    public static PlayerInventorySystem GetPlayerInventory(UnitPlayer player)
    {
        // Cached per character type until ResetCacheAllInventory.
        if (!inventories.TryGetValue(player.charType, out var inventory))
        {
            inventory = new PlayerInventorySystem(PlayerSettings, PlayerProfileController.GetInventory(player.charType), player);
            inventories.Add(player.charType, inventory);
        }
        return inventory;
    }

    /// <summary>
    /// The inventory of the current character; null when it was not made yet and createIfMissing is false.
    /// </summary>
    public static PlayerInventorySystem GetCurrentPlayerInventory(bool createIfMissing = true)
    {
        UnitPlayer player = PlayerManager.instancePlayer;
        if (player != null)
        {
            // An inventory the player already holds wins over the cache.
            if (player.inventory != null)
            {
                return player.inventory;
            }
            // When it is missing and createIfMissing is false, TryGetValue leaves the variable
            // null, so null is returned.
            if (inventories.TryGetValue(player.charType, out var playerInventory) || !createIfMissing)
            {
                return playerInventory;
            }
            return GetPlayerInventory(player);
        }

        CharacterType character = PlayerProfileController.CurrentCharacter;
        if (inventories.TryGetValue(character, out var inventory) || !createIfMissing)
        {
            return inventory;
        }
        // No player is on the scene, so the inventory is made without one.
        inventory = new PlayerInventorySystem(PlayerSettings, PlayerProfileController.GetInventory(character), null);
        inventories.Add(character, inventory);
        return inventory;
    }

    public static StorageInventory GetCurrentStorageInventory()
    {
        if (storage == null)
        {
            var profile = PlayerProfileController.Profile;
            if (profile.storage == null)
            {
                // A profile with no storage gets the default, written into the profile itself.
                profile.storage = StorageData.GetDefault();
            }
            storage = CreateStorage(profile.storage);
        }
        return storage;
    }

    public static StorageInventory GetCurrentQuestStorageInventory()
    {
        if (questStorage == null)
        {
            var profile = PlayerProfileController.Profile;
            if (profile.questStorage == null)
            {
                profile.questStorage = new StorageData();
            }
            questStorage = CreateStorage(profile.questStorage);
        }
        return questStorage;
    }

    /// <summary>
    /// Quest items are kept apart from the bag (they take no bag slot and are always carried).
    /// </summary>
    public static void AddQuestItem(SlotItem item)
    {
        if (item == null || item.data == null)
        {
            return;
        }
        StorageInventory quests = GetCurrentQuestStorageInventory();
        // Size is checked on both sides of the add, as the storage grows while items are put in.
        quests.CheckSizeStorage();
        if (!InventoryUtility.TryAddItem(item, quests))
        {
            Debug.LogError("Cannot add quest item " + item.data.Id);
        }
        quests.CheckSizeStorage();
    }

    public static void SetCurrentPlayerInventoryToUserProfile()
    {
        // False, so saving never builds an inventory just to write it back.
        PlayerInventorySystem inventory = GetCurrentPlayerInventory(false);
        if (inventory == null || PlayerProfileController.Profile == null)
        {
            return;
        }
        UnitPlayer player = PlayerManager.instancePlayer;
        // The same character choice as GetCurrentPlayerInventory: the player on the scene first,
        // then the profile's.
        CharacterType character = player != null ? player.charType : PlayerProfileController.CurrentCharacter;
        PlayerProfileController.GetCharacterData(character).inventory = inventory.InventoryData;
    }

    public static void SaveCurrentStateStorageToUserProfile()
    {
        if (storage != null && PlayerProfileController.Profile != null)
        {
            PlayerProfileController.Profile.storage = storage.InventoryData;
        }
    }

    public static void SaveCurrentQuestStorageToUserProfile()
    {
        if (questStorage != null && PlayerProfileController.Profile != null)
        {
            PlayerProfileController.Profile.questStorage = questStorage.InventoryData;
        }
    }

    /// <summary>
    /// Forgets every inventory made so far: the next requests build them again from the profile.
    /// </summary>
    public static void ResetCacheAllInventory()
    {
        // Changes not yet written back with the Set/Save methods are lost.
        inventories.Clear();
        storage = null;
        questStorage = null;
    }

    private static StorageInventory CreateStorage(StorageData data)
    {
        InventorySlotsSettings settings = StorageSettings;

        // The storage grows while items are put in (CheckSizeStorage), so the saved items may lie past the first slots
        int neededSlots = settings.bagSize;
        if (data.data != null)
        {
            foreach (var item in data.data)
            {
                if (item != null && item.index + 1 > neededSlots)
                {
                    neededSlots = item.index + 1;
                }
            }
        }
        else
        {
            // A null item list becomes an empty one in the profile data itself.
            data.data = new ItemInventoryData[0];
        }
        if (data.resources == null)
        {
            data.resources = new StorageResources();
        }
        if (neededSlots > settings.bagSize)
        {
            // A copy is resized, so the shared asset loaded from Resources stays as it is.
            settings = Object.Instantiate(settings);
            settings.bagSize = neededSlots;
        }

        var result = new StorageInventory(settings, data);
        result.CheckSizeStorage();
        return result;
    }
}
