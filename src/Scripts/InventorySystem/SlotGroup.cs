/*
 * Owns an ordered list of Slots, built from settings, from a size or from a single template. It
 * fills them from saved ItemInventoryData by slot index, and GetItemData produces the matching
 * snapshot for saving. Each slot built by the constructors routes its OnChange to OnGroupChange,
 * so listeners hear every change in the group. Query methods count items by id, and Sort moves all
 * items to the front of the list in the order chosen by a filter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InventorySystem
{
	public class SlotGroup
	{
		/// <summary>
		/// When set, slots built from SlotSetting become character-sensitive for this player's
		/// character type.
		/// </summary>
		private readonly UnitPlayer player;

		public Action<Slot> OnGroupChange;

		public List<Slot> slots { get; protected set; }

		public SlotGroup(SlotSetting[] slotsSetting, ItemInventoryData[] items, UnitPlayer player = null)
		{
			this.player = player;
			// The slots must exist before FillInventory runs, because it places items by slot
			// index.
			CreateSlots(slotsSetting);
			FillInventory(items);
		}

		public SlotGroup(int size, ItemInventoryData[] items, InventorySlotType slotType = InventorySlotType.Bag)
		{
			CreateSampleSlots(size, slotType);
			FillInventory(items);
		}

		public SlotGroup(ItemInventoryData[] items, InventorySlotsSettings setting)
		{
			CreateSlotsWithOneSetting(setting);

			FillInventory(items);
		}

		private void CreateSampleSlots(int size, InventorySlotType type)
		{
			slots = new List<Slot>(size);
			for (int i = 0; i < size; i++)
			{
				Slot newSlot = new Slot();
				newSlot.slotType = type;
				slots.Add(newSlot);
				newSlot.OnChange += OnChangedContentInSlot;
			}
		}

		private void CreateSlotsWithOneSetting(InventorySlotsSettings setting)
		{
			int size = setting.bagSize;
			slots = new List<Slot>(size);
			// Every slot copies the first equipSlots entry, so that array needs at least one
			// element; bagSize sets the number of slots.
			var settingItem = setting.equipSlots[0];
			for (int i = 0; i < size; i++)
			{
				Slot newSlot = new Slot()
                { slotType = settingItem.slotType, nameId = settingItem.nameId, descriptionId = settingItem.descriptionId, isOpen = settingItem.isOpen };
					slots.Add(newSlot);
				newSlot.OnChange += OnChangedContentInSlot;
			}
		}

		private void CreateSlots(SlotSetting[] slotsSetting)
		{
			slots = new List<Slot>(slotsSetting.Length);
			// The Detective default has no effect, because slots are character-sensitive only when
			// a player is present.
			CharacterType charType = HasPlayer ? player.charType : CharacterType.Detective;
			foreach (var setting in slotsSetting)
			{
				Slot newSlot = new Slot()
				{
					slotType = setting.slotType,
					isOpen = setting.isOpen,
					nameId = setting.nameId,
					descriptionId = setting.descriptionId,
					hasInputKey = setting.showKeyName,
					inputKey = setting.actionKey,
					characterSensitive = HasPlayer,
					charType = charType
				};

				slots.Add(newSlot);
				newSlot.OnChange += OnChangedContentInSlot;
			}
		}

		private void FillInventory(ItemInventoryData[] items)
		{
			foreach (var item in items)
			{
				// Composite entries are rebuilt from a recipe id and their child items, and are
				// handled before the item id is read.
				if (item.isComposite)
				{
					var compItem = new SlotItem()
					{
						data = WeaponPartTools.GetWeaponFromParts(item.recipeId, item.childItems),
						amount = item.amount,
						state = item.state.GetCopy()
					};
					AddItem(compItem, item.index);
					continue;
				}
				// Entries with an empty id are skipped silently; unknown ids are logged and
				// skipped.
				if (!string.IsNullOrEmpty(item.itemId))
				{
					if (!DataBaseManager.IsKeyContains(item.itemId))
					{
						Debug.LogError($"Предмета {item.itemId} не существует. Возможно ошибка в имени.");
						continue;
					}

					SlotItem newItem = new SlotItem()
					{
						data = DataBaseManager.GetItem(item.itemId),
						amount = item.amount,
						state = item.state.GetCopy()
					};
					AddItem(newItem, item.index);
				}
			}
		}

		protected Slot AddNewSlot(SlotSetting item)
		{
			// Unlike the slots made by the constructors, this slot is not subscribed to OnChange.
			// Only slotType, isOpen, nameId and descriptionId are copied from the setting.
			Slot newSlot = new Slot()
            { slotType = item.slotType, isOpen = item.isOpen, nameId = item.nameId, descriptionId = item.descriptionId };

			slots.Add(newSlot);

			return newSlot;
		}

		public bool HasPlayer
		{
			get { return player != null; }
		}

		/// <summary>
		/// An out-of-range index is logged, not thrown; the log reads item.data, so item must not
		/// be null.
		/// </summary>
		public void AddItem(SlotItem item, int slot)
		{
			if (slot >= 0 && slot < slots.Count)
			{
				AddItem(item, slots[slot]);
			}
			else
			{
				Debug.LogError("ERROR : slot index wrong: " + slot + ", slots count: " + slots.Count + ", item: " + item.data.Id);
			}
		}

		/// <summary>
		/// Places the item only if the slot belongs to this group and accepts it; any item already
		/// in the slot is replaced.
		/// </summary>
		public virtual void AddItem(SlotItem item, Slot slot)
		{
			if (slots.Contains(slot) && slot.CanSetItem(item))
			{
				slot.SetItem(item);
			}
			else
			{
				Debug.LogError("ERROR : try add item wrong, idx = " + slots.IndexOf(slot) + ", item = " + item.data.Id);
			}
		}

		public bool isContainSlot(Slot slot)
		{
			return (slots.Contains(slot));
		}

		/// <summary>
		/// Содержится ли данный предмет в слотах на текущий момент вообще (не важное количество)
		/// </summary>
		public bool ContainItem(string id)
		{
			foreach (var slot in slots)
			{
				if (slot.IsBusy && slot.Item.data.Id == id)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Проверяет есть ли в данной группе слотов указанное количество нужного вещества. Если есть - возвращает true.
		/// </summary>
		public bool IsContainItemAmount(string id, int neededAmount)
		{
			int amount = 0;
			foreach (var slot in slots)
			{
				if (slot.IsBusy && slot.Item.data.Id == id)
				{
					amount = amount + slot.Item.amount;
					// Returns as soon as the running sum reaches neededAmount, so a needed amount
					// of 0 is true only if at least one matching stack exists.
					if (amount >= neededAmount)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Проверяет есть ли в данной группе слотов указанное количество нужного вещества. Если есть - возвращает true.
		/// </summary>
		public bool IsContainItemAmount(string id, int neededAmount, out int availableAmount)
		{
			int amount = 0;
			foreach (var slot in slots)
			{
				if (slot.IsBusy && slot.Item.data.Id == id)
				{
					amount = amount + slot.Item.amount;
					// The out value is the running sum at the moment of return, not the total
					// held. Example: needing 5 across stacks of 3, 4 and 2 gives 7, not 9.
					if (amount >= neededAmount)
					{
						availableAmount = amount;
						return true;
					}
				}
			}
			availableAmount = amount;
			return false;
		}

		/// <summary>
		/// Сортирует слоты по заданному фильтру
		/// </summary>
		public void Sort(InventoryFilterType filter, bool descending = true)
		{
			List<Slot> usedSlots = new List<Slot>();
			foreach (var slot in slots)
			{
				if (!slot.IsBusy)
				{
					continue;
				}
				usedSlots.Add(slot);
			}
			// Filters other than Price and Rarity leave usedSlots in slot order, so the call only
			// compacts the items.
			switch (filter)
			{
				case InventoryFilterType.Price:
					SortByPrice(usedSlots, descending);
					break;
				case InventoryFilterType.Rarity:
					SortByRarity(usedSlots, descending);
					break;
			}
			// All used slots are cleared before refilling, so the items land in slots 0 to n-1 and
			// the empty slots collect at the end of the list.
			List<SlotItem> newItemSet = new List<SlotItem>();
			foreach (var slot in usedSlots)
			{
				newItemSet.Add(slot.Item);
				slot.RemoveItemInSlot();
			}
			for (int i = 0; i < newItemSet.Count; i++)
			{
				slots[i].SetItem(newItemSet[i]);
			}
		}

		protected virtual void OnChangedContentInSlot(Slot slot)
		{
			OnGroupChange?.Invoke(slot);
		}

		public int GetIndexOf(Slot slot)
		{
			return slots.IndexOf(slot);
		}

		/// <summary>
		/// Exchanges contents with no accept or open check; the target slot raises OnChange first.
		/// </summary>
		public static void SwapItem(Slot from, Slot to)
		{
			SlotItem item1 = from.Item;
			SlotItem item2 = to.Item;
			to.SetItem(item1);
			from.SetItem(item2);
		}

		/// <summary>
		/// Takes a snapshot of the busy slots, each with its index, so FillInventory can put every
		/// item back in the same slot. Empty slots produce no entry.
		/// </summary>
		public ItemInventoryData[] GetItemData()
		{
			List<ItemInventoryData> itemList = new List<ItemInventoryData>(slots.Count);

			for (int i = 0; i < slots.Count; i++)
			{
				if (slots[i].IsBusy)
				{
					SlotItem item = slots[i].Item;
					itemList.Add(new ItemInventoryData()
					{
						index = i,
						itemId = item.data.Id,
						amount = item.amount,
						isComposite = item.data.isComposite,
						recipeId = item.data.bluePrintId,
						childItems = item.data.GetChildItems(),
						state = item.state.GetCopy()
					});
				}
			}

			return itemList.ToArray();
		}

		private void SortByPrice(List<Slot> src, bool descending = true)
		{
			// Unsellable items compare lower than sellable ones in either direction, so they sort
			// first. With descending true, a higher sell value compares as greater and goes later;
			// example: values 9 and 5 end up as 5 then 9. List.Sort is not stable, so items with
			// equal keys may change order.
			src.Sort((Slot first, Slot second) =>
			{
				ItemData fItem = first.Item.data;
				ItemData sItem = second.Item.data;
				if (!fItem.isSellable && !sItem.isSellable)
				{
					return 0;
				}
				else if (!fItem.isSellable || !sItem.isSellable)
				{
					if (!fItem.isSellable)
					{
						return -1;
					}
					else
					{
						return 1;
					}
				}
				else
				{
					if (fItem.moneySellValue == sItem.moneySellValue)
					{
						return 0;
					}
					else if (fItem.moneySellValue > sItem.moneySellValue)
					{
						return descending ? 1 : -1;
					}
					else if (fItem.moneySellValue < sItem.moneySellValue)
					{
						return descending ? -1 : 1;
					}
				}
				return 0;
			});
		}

		private void SortByRarity(List<Slot> src, bool descending = true)
		{
			src.Sort((Slot first, Slot second) =>
			{
				ItemData fItem = first.Item.data;
				ItemData sItem = second.Item.data;
				if (fItem.rarity == sItem.rarity)
				{
					return 0;
				}
				else if (fItem.rarity > sItem.rarity)
				{
					// Uses the same direction rule as the price comparer: with descending true, a
					// higher rarity is placed later.
					return descending ? 1 : -1;
				}
				else if (fItem.rarity < sItem.rarity)
				{
					return descending ? -1 : 1;
				}
				return 0;
			});
		}
	}
}
