/*
 * Bag inventory: a SlotGroup of the given size, filled from saved items, in which every slot is
 * typed Bag.
 */
namespace InventorySystem
{
    /// <summary>
    /// Player bag inventory
    /// </summary>
    public class PlayerInventory : SlotGroup
    {
        public PlayerInventory(int size, ItemInventoryData[] items)
            : base(size, items, InventorySlotType.Bag)
        {
        }
    }
}
