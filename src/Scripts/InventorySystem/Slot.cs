/*
 * Models one inventory cell that holds at most one SlotItem, with type, character and open-state
 * rules that decide what it accepts. Every change to its content, amount or open state raises
 * OnChange, which SlotGroup forwards as a group event.
 */
using System;
using UnityEngine;

namespace InventorySystem
{
	public class Slot
	{
		public event Action<Slot> OnChange;

		public InventorySlotType slotType;
        public int nameId = 713;
        public int descriptionId = 714;
		public bool isOpen = true;
		public CharacterType charType;
		public bool characterSensitive;
		public bool hasInputKey;
		public InputActionType inputKey;

		public SlotItem Item { get; private set; }
		public bool IsBusy { get { return Item != null; } }

		/// <summary>
		/// A non-positive amount on the incoming item is raised to 1, which changes the passed
		/// object itself; null clears the slot.
		/// </summary>
		public void SetItem(SlotItem item)
		{
			Item = item;
			if (item != null && item.amount <= 0)
			{
				item.amount = 1;
			}
			if (OnChange != null)
			{
				OnChange(this);
			}
		}

		public bool CanSetItem(SlotItem newItem)
		{
			if (!isOpen)
			{
				return false;
			}
			if (newItem == null)
			{
				return true;
			}
			return CanSetItem(newItem.data);
		}

		public bool CanSetItem(ItemData item)
		{
			if (!isOpen)
			{
				return false;
			}
			return CanSetItemOfType(item);
		}

		/// <summary>
		/// A character-sensitive slot rejects items whose charactersMask lacks charType. After that
		/// a Bag slot accepts anything, and any other slot needs every flag of the item's
		/// slotTypeMask. Open state is not checked here.
		/// </summary>
		public bool CanSetItemOfType(ItemData item)
		{
			//Проверка на принадлежность вещи к чару
			if (characterSensitive && !item.charactersMask.HasFlag(charType))
			{ return false; }

			//Проверка на тип слота
			if (slotType.HasFlag(InventorySlotType.Bag) || slotType.HasFlag(item.slotTypeMask))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Raises OnChange even when the slot is empty. Setting the amount to 0 leaves the item in
		/// place, unlike RemoveOneItemInSlot.
		/// </summary>
		public void SetItemAmount(int amount)
		{
			if (Item != null)
			{
				Item.amount = amount;
			}
			if (OnChange != null)
			{
				OnChange(this);
			}
		}

		public void RemoveOneItemInSlot()
		{
			if (!IsBusy)
			{
				return;
			}
			int newAmount = Item.amount - 1;
			if (newAmount <= 0)
			{
				SetItem(null);
				return;
			}
			SetItemAmount(newAmount);
		}

		public void RemoveItemInSlot()
		{
			SetItem(null);
		}

		public void SetOpen(bool open)
		{
			isOpen = open;

			if (OnChange != null)
			{
				OnChange(this);
			}
		}
	}
}
