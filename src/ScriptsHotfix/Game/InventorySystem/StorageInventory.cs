/*
 * Models the player's shared storage. StorageData is the serializable save form, holding item
 * entries and resources, and StorageInventory is the live slot group built from it. The group
 * keeps the resources object by reference and returns it from GetResources. It can also grow by
 * adding slots modeled on the first equip slot setting, so a fixed number of empty slots stays
 * available.
 */
using System;

namespace InventorySystem
{
    [System.Serializable]
    public class StorageData
    {
        /// <summary>
        /// Starting storage: two items at indices 0 and 1, each with amount 1 and open, plus empty
        /// resources.
        /// </summary>
        public static StorageData GetDefault()
        {
            StorageData data = new StorageData();
            string[] defaultItems = new string[] { "AidKit_Big", "AidKit_Small" };
            data.data = new ItemInventoryData[defaultItems.Length];
            for (int i = 0; i < defaultItems.Length; i++)
            {
                data.data[i] = new ItemInventoryData()
                {
                    index = i, itemId = defaultItems[i], amount = 1, isOpen = true
                };
            }
            data.resources = new StorageResources();
            return data;
        }

        public ItemInventoryData[] data = new ItemInventoryData[] { };
        public StorageResources resources = new StorageResources();
    }

    public class StorageInventory : SlotGroup
    {
        /// <summary>
        /// Template for the slots that CheckSizeStorage adds.
        /// </summary>
        private SlotSetting slotSetting;
        /// <summary>
        /// GetResources returns this same object and InventoryData includes it, so changes made
        /// through it end up in the saved data.
        /// </summary>
        private StorageResources resources;

        public event Action<Slot> OnAddNewSlot;

        /// <summary>
        /// Number of empty slots that CheckSizeStorage keeps available.
        /// </summary>
        private const int amountEmptySlots = 42;


        public StorageInventory(InventorySlotsSettings setting, StorageData data)
            : base(data.data, setting)
        {

            slotSetting = setting.equipSlots[0];
            resources = data.resources;
        }

        public StorageData InventoryData
        {
            get
            {
                return new StorageData() { data = GetItemData(), resources = GetResources() };
            }
        }
        
        public StorageResources GetResources()
        {
            return resources;
        }

        /// <summary>
        /// Example: with 30 empty slots, 12 are added; with 42 or more, none are. Slots are only
        /// ever added here, never removed.
        /// </summary>
        public void CheckSizeStorage()
        {
            int countEmptySlots = 0;
            for (int i = 0; i < this.slots.Count; i++)
            {
                if (!this.slots[i].IsBusy)
                {
                    countEmptySlots++;
                }
            }

            int number = amountEmptySlots - countEmptySlots;
            if (number > 0)
            {
                AddNewSlots(number);
            }
        }


        private void AddNewSlots(int amount)
        {
            for (int i = 0; i < amount; i++)
            {
                Slot slot = AddNewSlot(slotSetting);
                // Raised once for each new slot so that views can show it.
                OnAddNewSlot?.Invoke(slot);
            }
        }

        /// <summary>
        /// Places the item only in a slot of this group; otherwise it logs an error in which the
        /// index is -1 and leaves the item unplaced.
        /// </summary>
        public override void AddItem(SlotItem item, Slot slot)
        {
            if (slots.Contains(slot))
            {
                slot.SetItem(item);
            }
            else
            {
                UnityEngine.Debug.LogError("ERROR : try add item wrong, idx = " + slots.IndexOf(slot) + ", item = " + item.data.Id);
            }

        }


    }
}
