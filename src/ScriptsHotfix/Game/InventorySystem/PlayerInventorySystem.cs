/*
 * Ties the player's equipment and bag together and routes new items into them: first to pick-up
 * effects, then to equipment, then to the bag. Use raises OnUseItem for usable items, and the belt
 * slots from PlayerEquip act as quick-use shortcuts. The lookup methods also check the quest
 * storage, which is fetched from PlayerInventoryManager on each access.
 * PickItemsToStorageResources moves bag items into matching storage resources, writes the
 * inventory and resources to the profile, then saves the game.
 */
using System.Collections.Generic;
using GamePlayEvents;

namespace InventorySystem
{
    public class PlayerInventorySystem
    {
        /// <summary>
        /// Raised by Use with a slot that passed isCanUseItem; listeners carry out the actual use.
        /// </summary>
        public event System.Action<Slot> OnUseItem;
        /// <summary>
        /// Raised by PickUpUsableItem when a usable item's first effect activates on pick-up.
        /// </summary>
        public event System.Action<ItemData> OnPickUpEffect;
        public System.Func<ItemData, bool> ItemUseHandler;

        /// <summary>
        /// Сообщение "Сохранение"
        /// </summary>
        private const int storedMessageId = 548;


        /// <summary>
        /// Equip is built from the equip slot settings and the saved equip items; Bag gets only a
        /// size and the saved bag items.
        /// </summary>
        public PlayerInventorySystem(InventorySlotsSettings invSettings, InventoryData inventoryData, UnitPlayer player)
        {
            Equip = new PlayerEquip(invSettings.equipSlots, inventoryData.equip, player);
            Bag = new PlayerInventory(invSettings.bagSize, inventoryData.bag);
        }

        public PlayerEquip Equip { get; private set; }
        public PlayerInventory Bag { get; private set; }

        /// <summary>
        /// Not cached: each access asks PlayerInventoryManager, so the value follows whichever
        /// quest storage is current.
        /// </summary>
        public StorageInventory QuestStorage 
        { 
            get
            {
                return PlayerInventoryManager.GetCurrentQuestStorageInventory();
            }
        }


        public InventoryData InventoryData
        {
            get
            {
                // Builds a fresh snapshot each time the property is read.
                return new InventoryData() { equip = Equip.GetItemData(), bag = Bag.GetItemData() };
            }
        }

        /// <summary>
        /// A null item returns false. Order matters: a usable item consumed on pick-up never
        /// reaches a slot, and equipment is tried before the bag.
        /// </summary>
        public bool TryAddItem(SlotItem item)
        {
            if (item == null)
            {
                return false;
            }

            // Check pick up usable item
            if (item.data.Type == ItemType.UsableItem && PickUpUsableItem(item))
            {
                return true;
            }

            // Try add item to equipment first
            if (InventoryUtility.TryAddItem(item, Equip))
            {
                return true;
            }

            return InventoryUtility.TryAddItem(item, Bag);
        }

        /// <summary>
        /// Returns true when the item was consumed on pick-up. If pick-up events are enabled and at
        /// least one exists, all of them run and the item counts as consumed; an empty event list
        /// falls through to the effect check, which looks only at the first effect.
        /// </summary>
        private bool PickUpUsableItem(SlotItem item)
        {
            UsableItemData usItemData = item.data as UsableItemData;
            if (null != usItemData)
            {
                if (usItemData.isUsePickUpGameplayEvents)
                {
                    bool isAnyEventRun = false;
                    foreach (GamePlayEvent onUseEvent in usItemData.onUseEvents)
                    {
                        onUseEvent.Run(this);
                        isAnyEventRun = true;
                    }
                    if (isAnyEventRun)
                    {
                        return true;
                    }
                }

                // With no effects an error is logged and false is returned, so the item goes on to
                // equipment or the bag.
                if (usItemData.effects.Length > 0)
                {
                    if (usItemData.effects[0].activationType == EffectActivationType.OnPickUp)
                    {
                        OnPickUpEffect.Invoke(item.data);
                        return true;
                    }
                }
                else
                {
                    UnityEngine.Debug.LogError("На предмете отстутствуют эффекты" + item.data.Id);
                }
            }
            return false;
        }

        public int GetIndexOf(Slot slot)
        {
            UnityEngine.Debug.Log("GetIndexOf");
            return 0;
        }

        /// <summary>
        /// False for a null or empty slot; otherwise the item data's isUsable flag decides.
        /// </summary>
        public bool isCanUseItem(Slot slot)
        {
            if (slot == null || !slot.IsBusy)
            {
                return false;
            }
            return slot.Item.data.isUsable;
        }

        public void Use(Slot slot)
        {
            if (!isCanUseItem(slot))
            {
                return;
            }
            OnUseItem.Invoke(slot);
        }

        /// <summary>
        /// The index selects from the four-entry beltSlots array; a null entry fails isCanUseItem,
        /// so nothing happens.
        /// </summary>
        public void UseBelt(int index)
        {
            Use(Equip.beltSlots[index]);
        }

        public bool ContainSlot(Slot slot)
        {
            return Equip.isContainSlot(slot) || Bag.isContainSlot(slot);
        }

        /// <summary>
        /// Checks equipment, bag and quest storage; HasItemUnequipped below leaves out equipment.
        /// </summary>
        public bool HasItem(string id)
        {
            return Equip.ContainItem(id) || Bag.ContainItem(id) || QuestStorage.ContainItem(id);
        }

        public bool HasItemUnequipped(string id)
        {
            return Bag.ContainItem(id) || QuestStorage.ContainItem(id);
        }

        public void RefreshEquip()
        {
            Equip.Refresh();
        }

        /// <summary>
        /// While the player is dead, both the transfer and the save are skipped.
        /// </summary>
        public void PickItemsToStorageResources()
        {
            if (PlayerManager.instancePlayer.isDead)
            {
                return;
            }

            StorageResources storageResources = PlayerInventoryManager.GetCurrentStorageInventory().GetResources();
            foreach (Slot slot in Bag.slots)
            {
                if (slot.IsBusy)
                {
                    // The bag item's id is matched against storage resource names; items with no
                    // match stay in the bag.
                    StorageResource fridgeResource = storageResources.GetResourceByName(slot.Item.data.Id);

                    if (fridgeResource != null)
                    {
                        ShowResourceMessage(slot.Item.data, slot.Item.amount);
                        // Example: a bag stack of 5 whose resource holds 12 raises the resource to
                        // 17 and empties the slot.
                        fridgeResource.Value += slot.Item.amount;
                        slot.RemoveItemInSlot();
                    }
                }
            }

            // The profile gets both inventory and resources before SaveGame runs; the save happens
            // even when nothing was moved.
            PlayerInventoryManager.SetCurrentPlayerInventoryToUserProfile();
            PlayerProfileController.SetCurrentUserResourcesToUserProfile();

            DebugHelper.Cyan("Saving game with new inventory and resources content only");
            Game.SaveGame();
        }

        /// <summary>
        /// The message is the stored label, then ": ", the item name, " x" and the amount, for
        /// example "...: name x5".
        /// </summary>
        private void ShowResourceMessage(ItemData item, int value)
        {
            GameUIMessages.DisplayText(Localization.LocalizationManager.GetText(storedMessageId) + ": " 
                + Localization.LocalizationManager.GetText(item.nameId) + " x" + value.ToString(), UnityEngine.Color.white);
        }

        /// <summary>
        /// Bag items come first, then the equipped ones.
        /// </summary>
        public List<SlotItem> GetAllOxygenItems()
        {
            List<SlotItem> oxygenItems = new List<SlotItem>();
            foreach (Slot slot in Bag.slots)
            {
                if (slot.IsBusy && slot.Item.state.oxygenLimit > 0)
                {
                    oxygenItems.Add(slot.Item);
                }
            }
            oxygenItems.AddRange(Equip.GetAllOxygenItems());
            return oxygenItems;
        }
    }
}
