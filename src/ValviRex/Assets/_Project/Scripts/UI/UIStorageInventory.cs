/*
 * Storage inventory view built on the shared slot manager, adding one private integer field.
 */
namespace UI
{
	public class UIStorageInventory : UISlotManager
	{
		private int amountEmptySlots;
	}
}
