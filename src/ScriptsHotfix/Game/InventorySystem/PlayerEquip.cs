/*
 * Holds the player's equipped slots and moves items between them and other slot groups. The
 * constructor gives the first three slots the roles of active weapon, second weapon and special,
 * and it collects the belt slots. Equipping and taking off first ask InventoryUtility for a target
 * slot and only then swap, so each Can* method runs the same checks as its action. A content
 * change raises OnEquipChange for that slot and also OnSetWeapon when it is the active weapon
 * slot; Refresh replays these events for all slots so listeners can resync.
 */
using System.Collections.Generic;

namespace InventorySystem
{
    /// <summary>
    /// Contains currently equipped ItemTypes, what player is wearing and carrying with him
    /// </summary>
    public class PlayerEquip : SlotGroup
    {
        /// <summary>
        /// Raised with the active weapon's WeaponData, or with null when that slot is empty or
        /// holds an item whose data is not WeaponData.
        /// </summary>
        public System.Action<WeaponData> OnSetWeapon;
        public System.Action<Slot> OnEquipChange;

        /// <summary>
        /// Holds at most four slots flagged Belt, in slot order; entries stay null when fewer than
        /// four exist.
        /// </summary>
        public Slot[] beltSlots;



        public SlotItem CurrentWeapon
        {
            get
            {
                return ActiveWeaponSlot.Item;
            }
        }

        public Slot SpecialSlot { get; private set; }
        public Slot ActiveWeaponSlot { get; private set; }
        public Slot SecondWeaponSlot { get; private set; }



        public PlayerEquip(SlotSetting[] slotsSetting, ItemInventoryData[] items, UnitPlayer player)
            : base(slotsSetting, items, player)
        {
            // Requires at least three slots, with the settings ordered so that indices 0, 1 and 2
            // are the active weapon, second weapon and special slots.
            ActiveWeaponSlot = this.slots[0];
            SecondWeaponSlot = this.slots[1];
            SpecialSlot = this.slots[2];

            beltSlots = new Slot[4];
            int bIdx = 0;
            foreach (Slot s in slots)
            {
                // Stops after the fourth belt slot, so any later Belt-flagged slots are left out
                // of beltSlots.
                if (bIdx == 4)
                {
                    break;
                }
                if (s.slotType.HasFlag(InventorySlotType.Belt))
                {
                    beltSlots[bIdx] = s;
                    bIdx++;
                }
            }

        }

        /// <summary>
        /// Only the active weapon slot updates the weapon. OnEquipChange fires for every slot,
        /// after OnSetWeapon when both apply.
        /// </summary>
        protected override void OnChangedContentInSlot(Slot slot)
        {
            if (slot == ActiveWeaponSlot)
            {
                WeaponData weapon = null;
                if (slot.IsBusy)
                {
                    weapon = slot.Item.data as WeaponData;
                }
                if (weapon == null)
                {
                    UnityEngine.Debug.Log("new weapon data is null");
                }
                OnSetWeapon?.Invoke(weapon);
            }
            OnEquipChange?.Invoke(slot);
        }

        public bool CanEquip(Slot slot)
        {
            return (TryEquip(slot) != null);
        }

        /// <summary>
        /// Returns null for a null or empty slot, or for one that already belongs to this group, so
        /// equipping only pulls items in from outside.
        /// </summary>
        private ResultAddItem TryEquip(Slot slot)
        {
            if (slot == null || !slot.IsBusy || isContainSlot(slot))
            {
                return null;
            }

            // try add item to item type like item type slot
            ResultAddItem result = InventoryUtility.IsCanAddItem(slot.Item, this, false);
            if (result != null)
            {
                return result;
            }

            // try add item to first empty slot
            result = InventoryUtility.IsCanAddItem(slot.Item, this, true);
            return result;
        }

        /// <summary>
        /// Passes the source slot and the chosen target slot to SwapItem; does nothing when no
        /// target is found.
        /// </summary>
        public void EquipItem(Slot slot)
        {
            ResultAddItem result = TryEquip(slot);
            if (result == null)
            {
                return;
            }
            SwapItem(slot, result.slot);
        }

        public bool CanTakeOffItem(Slot slot, SlotGroup group)
        {
            return (TryTakeOffItem(slot, group) != null);
        }

        /// <summary>
        /// Unlike TryEquip, this also needs the source slot to be open, and it searches the target
        /// group only once with the false flag, with no second pass.
        /// </summary>
        private ResultAddItem TryTakeOffItem(Slot slot, SlotGroup toGroup)
        {
            if (slot == null || !slot.IsBusy || !slot.isOpen || toGroup.isContainSlot(slot))
            {
                return null;
            }

            return InventoryUtility.IsCanAddItem(slot.Item, toGroup, false);
        }

        public void TakeOffItem(Slot slot, SlotGroup toGroup)
        {
            ResultAddItem result = TryTakeOffItem(slot, toGroup);
            if (result == null)
            {
                return;
            }
            SwapItem(slot, result.slot);
        }

        /// <summary>
        /// Reports every slot as changed, so the weapon listener and each equip listener receive
        /// the current state again.
        /// </summary>
        public void Refresh()
        {
            foreach (Slot s in slots)
            {
                OnChangedContentInSlot(s);
            }
        }

        /// <summary>
        /// Returns false without swapping when the second slot is empty; the active slot itself may
        /// be empty.
        /// </summary>
        public bool TrySwapWeapons()
        {
            if (!this.SecondWeaponSlot.IsBusy)
            {
                return false;
            }

            return InventoryUtility.TrySwapSlots(this.SecondWeaponSlot, this.ActiveWeaponSlot);
        }

        /// <summary>
        /// Collects the items whose state has a positive armorLimit, in slot order; the list is
        /// empty when there are none.
        /// </summary>
        public List<SlotItem> GetAllArmorItems()
        {
            List<SlotItem> armorItems = new List<SlotItem>();
            foreach (Slot slot in slots)
            {
                if (slot.IsBusy && slot.Item.state.armorLimit > 0)
                {
                    armorItems.Add(slot.Item);
                }
            }
            return armorItems;
        }

        /// <summary>
        /// Same scan, keyed on oxygenLimit; PlayerInventorySystem appends this list after the bag's
        /// items.
        /// </summary>
        public List<SlotItem> GetAllOxygenItems()
        {
            List<SlotItem> oxygenItems = new List<SlotItem>();
            foreach (Slot slot in slots)
            {
                if (slot.IsBusy && slot.Item.state.oxygenLimit > 0)
                {
                    oxygenItems.Add(slot.Item);
                }
            }
            return oxygenItems;
        }
    }
}
