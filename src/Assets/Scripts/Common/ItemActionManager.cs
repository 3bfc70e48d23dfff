/*
 * Static helpers that apply item pickups and money or intelligence rewards to
 * PlayerManager.instancePlayer. An item whose data is locked is unlocked before it reaches the
 * inventory.
 */
using InventorySystem;


public static class ItemActionManager
{
    public static bool TryAddItem(SlotItem item)
    {
        if (item != null && item.data != null)
        {
            if (item.data.isLock)
            {
                item.data.Unlock();
            }
        }

        // A null item or null data skips the unlock but is still passed to the inventory.
        return PlayerManager.instancePlayer.inventory.TryAddItem(item);
    }
    
    public static void AddMoney(int amount)
    {
        PlayerManager.instancePlayer.resources.Money += amount;
    }

    public static void AddIntelligence(int amount)
    {
        PlayerManager.instancePlayer.resources.Intelligence += amount;
    }
}
