/*
 * Inventory sort filters; Price is 1, Rarity 2, and zero names none.
 */
namespace InventorySystem
{
    public enum InventoryFilterType
    {
        Price = 1,
        Rarity
    }
}
