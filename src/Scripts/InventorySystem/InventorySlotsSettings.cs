using System;
using UnityEngine;

namespace InventorySystem
{
	/// <summary>
	/// One slot of an equipment or storage group: what it holds, its name and hint, the key that uses it (belt).
	/// </summary>
	[Serializable]
	public class SlotSetting
	{
		public InventorySlotType slotType = InventorySlotType.Bag;
		public bool isOpen = true;
		public int nameId = 713;
		public int descriptionId = 714;
		[Tooltip("Показывать клавишу использования (пояс)")]
		public bool showKeyName;
		public InputActionType actionKey;
	}

	/// <summary>
	/// Layout of an inventory: the equipment slots in order (active weapon, second weapon, special, then clothes and
	/// belt) and the bag size. A storage uses bagSize as its first number of slots and equipSlots[0] as the setting of
	/// every slot. Loaded from Resources by PlayerInventoryManager.
	/// </summary>
	[CreateAssetMenu(fileName = "InventorySlotsSettings", menuName = "Inventory/InventorySlotsSettings")]
	public class InventorySlotsSettings : ScriptableObject
	{
		public SlotSetting[] equipSlots = new SlotSetting[0];
		public int bagSize = 20;
	}
}
