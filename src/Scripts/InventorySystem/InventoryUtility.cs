/*
 * Places, removes and swaps SlotItems across the slots of a SlotGroup. IsCanAddItem only plans a
 * placement and returns it as a ResultAddItem holding a clone of the item. SetItemOfResult applies
 * that plan, and TryAddItem chains the two, calling itself again for any amount beyond a stack
 * limit. The removal methods walk the slots in list order, shrinking or clearing matching stacks
 * until the requested count is met. TrySwapSlots either merges two stacks of one item or exchanges
 * the contents of two slots.
 */
using UnityEngine;

namespace InventorySystem
{
	public static class InventoryUtility
	{
		/// <summary>
		/// Finds a slot that can take data without changing anything. A stackable item first looks
		/// for an open, type-compatible slot that is empty or holds a non-full stack with the same
		/// id. Slots are checked in list order, so an empty slot early in the list wins over a
		/// partial stack later on. If nothing fits, or the item is not stackable, a second pass
		/// takes any open compatible slot that is empty, or busy when isCanSwap is set. Returns
		/// null for null input or when no slot qualifies.
		/// </summary>
		public static ResultAddItem IsCanAddItem(SlotItem data, SlotGroup toGroup, bool isCanSwap = false, Slot excludeSlot = null)
		{
			if (data == null || data.data == null)
			{
				return null;
			}
			if (data.data.IsStackable)
			{
				foreach (var slot in toGroup.slots)
				{
					if (slot == excludeSlot)
					{
						continue;
					}

					if(!slot.isOpen)
					{
						continue;
					}

					if (slot.IsBusy && slot.Item.data.Id != data.data.Id)
					{
						continue;
					}
					if (slot.IsBusy && slot.Item.IsStackFull)
					{
						continue;
					}
					// A Bag slot passes here without calling CanSetItemOfType, so its character
					// check is skipped.
					if (!slot.slotType.HasFlag(InventorySlotType.Bag) && !slot.CanSetItemOfType(data.data))
					{
						continue;
					}
					// Splits the combined count at the pack limit. Example: with a limit of 10, a
					// slot holding 7 and 5 being added, the total is 12, so newAmountItem is 10
					// and lastAmountItem is 2, which must be placed elsewhere.
					int curAmountItems = slot.IsBusy ? slot.Item.amount + data.amount : data.amount;
					int lastAmountItems = 0;
					if (curAmountItems >= data.data.limitItemsInPack)
					{
						lastAmountItems = curAmountItems - data.data.limitItemsInPack;
						curAmountItems = data.data.limitItemsInPack;
					}
					return new ResultAddItem()
					{
						item = data.GetClone(),
						slot = slot,
						newAmountItem = curAmountItems,
						lastAmountItem = lastAmountItems,
					};
				}
			}
			foreach (var slot in toGroup.slots)
			{
				if (slot == excludeSlot)
				{
					continue;
				}

				if(!slot.isOpen)
				{
					continue;
				}
				
				if (slot.IsBusy && !isCanSwap)
				{
					continue;
				}
				if (!slot.slotType.HasFlag(InventorySlotType.Bag) && !slot.CanSetItemOfType(data.data))
				{
					continue;
				}
				return new ResultAddItem()
				{
					item = data.GetClone(),
					slot = slot,
				};
			}
			return null;
		}

		/// <summary>
		/// Only stackable items take newAmountItem; other items keep their amount. Assigning the
		/// clone replaces whatever the slot held before.
		/// </summary>
		public static void SetItemOfResult(ResultAddItem result)
		{
			if (result.item.data.IsStackable)
			{
				result.item.amount = result.newAmountItem;
			}
			result.slot.SetItem(result.item);
		}

        /// <summary>
        /// Добавляет item в группу слотов. Возвращает false, если в группе нет подходящего места.
        /// </summary>
        public static bool TryAddItem(SlotItem data, SlotGroup toGroup)
		{
			ResultAddItem result = InventoryUtility.IsCanAddItem(data, toGroup);
			if (result != null)
			{
				// Overflow case: the target slot is filled to the limit first, then the remainder
				// is added to the same group by a recursive call. If the remainder finds no place,
				// the slot gets its previous item back, or is emptied if it had none, and the
				// method returns false.
				if (result.lastAmountItem > 0)
				{
					SlotItem clone = result.item.GetClone();
					clone.amount = result.lastAmountItem;
					// Captured before SetItemOfResult replaces the slot's content, so it can be
					// restored if the remainder does not fit.
					SlotItem previousItem = result.slot.Item;
					InventoryUtility.SetItemOfResult(result);
					if (InventoryUtility.TryAddItem(clone, toGroup))
					{
						return true;
					}
					// Не влезло в инвентарь
					if (previousItem != null)
					{
						result.slot.SetItem(previousItem);
					}
					else
					{
						result.slot.RemoveItemInSlot();
					}
					return false;
				}
				InventoryUtility.SetItemOfResult(result);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Удаляет конкретное количество предметов определенного типа из группы слотов. Если предметов недостаточно ничего не удаляеет и возвращает false.
		/// </summary>
		public static bool TryRemoveItemAmount(string id, int amount, SlotGroup fromGroup)
		{
			// The total is checked first so that nothing is removed unless the full amount is
			// held. Example: needing 5 with stacks of 3 and 4 in that order clears the first
			// stack, leaving 2 to remove, and cuts the second stack to 2.
			if (!fromGroup.IsContainItemAmount(id, amount))
			{
				return false;
			}

			int leftAmount = amount;

			foreach (var slot in fromGroup.slots)
			{
				if (slot.IsBusy && slot.Item.data.Id == id)
				{
					if (slot.Item.amount > leftAmount)
					{
						slot.SetItemAmount(slot.Item.amount - leftAmount);
						break;
					}
					else if (slot.Item.amount == leftAmount)
					{
						slot.RemoveItemInSlot();
						break;
					}
					else if (slot.Item.amount < leftAmount)
					{
						leftAmount = leftAmount - slot.Item.amount;
						slot.RemoveItemInSlot();
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Удаляет максимально возможное количество предметов определенного типа из группы слотов. 
		/// </summary>
		public static bool TryRemoveAsMuchItemsAsPossible(string itemId, int desiredAmount, SlotGroup targetSlots, out int actuallyRemovedAmount)
		{
			actuallyRemovedAmount = 0;

			// A request for zero succeeds without touching any slot.
			if (desiredAmount == 0)
			{
				return true;
			}

			int leftAmount = desiredAmount;

			// Removes in slot order until desiredAmount is met or the slots run out, and returns
			// true only when the full count was removed. Example: asking for 5 when only 3 are
			// held clears that stack, sets actuallyRemovedAmount to 3 and returns false.
			foreach (var slot in targetSlots.slots)
			{
				if (slot.IsBusy && slot.Item.data.Id == itemId)
				{
					if (slot.Item.amount > leftAmount)
					{
						slot.SetItemAmount(slot.Item.amount - leftAmount);
						actuallyRemovedAmount = actuallyRemovedAmount + leftAmount;
						break;
					}
					else if (slot.Item.amount == leftAmount)
					{
						slot.RemoveItemInSlot();
						actuallyRemovedAmount = actuallyRemovedAmount + leftAmount;
						break;
					}
					else if (slot.Item.amount < leftAmount)
					{
						leftAmount = leftAmount - slot.Item.amount;
						actuallyRemovedAmount = actuallyRemovedAmount + slot.Item.amount;
						slot.RemoveItemInSlot();
					}
				}
			}

			return actuallyRemovedAmount == desiredAmount;
		}

		/// <summary>
		/// Меняет местами предметы слотов. Если предметов нет - добавляет в один слот.
		/// </summary>
		public static bool TrySwapSlots(Slot from, Slot to)
		{
			// Swapping a slot with itself counts as a failed swap.
			if (from == to)
			{ return false; }
			// Two stacks of the same stackable item merge into the target instead of being
			// exchanged; this path needs only matching ids and stackability. Example: with
			// StackLimit 10, to holding 7 and from holding 5, the total of 12 exceeds 10, so from
			// drops to 2 and to rises to 10.
			if (to.IsBusy && from.IsBusy &&
				to.Item.data.Id == from.Item.data.Id &&
				to.Item.data.IsStackable)
			{
				if (to.Item.amount + from.Item.amount <= to.Item.StackLimit)
				{
					to.SetItemAmount(to.Item.amount + from.Item.amount);
					from.RemoveItemInSlot();
				}
				else
				{
					from.SetItemAmount(from.Item.amount - (to.Item.StackLimit - to.Item.amount));
					to.SetItemAmount(to.Item.StackLimit);
				}
				return true;
			}

			// Each slot must accept the other's item. An open slot accepts a null item, so moving
			// into or out of an empty slot still needs both slots open.
			if (!(to.CanSetItem(from.Item) && from.CanSetItem(to.Item)))
			{
				return false;
			}

			SlotItem temp = from.Item;
			from.SetItem(to.Item);
			to.SetItem(temp);
			return true;
		}
	}

	/// <summary>
	/// The plan returned by IsCanAddItem: the target slot, a clone of the item, the stack size to
	/// set and the overflow left over. newAmountItem defaults to 1 and is set to a computed value
	/// only in the stackable pass.
	/// </summary>
	public class ResultAddItem
	{
		public Slot slot;
		public SlotItem item;
		public int lastAmountItem;
		public int newAmountItem = 1;
	}
}
