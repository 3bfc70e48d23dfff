using InventorySystem;
using Xunit;

public class BuildTests
{
    // The game assembly builds and loads: the equip mask lets equipment in and keeps the bag out.
    [Fact]
    public void EquipMaskHoldsEquipmentSlotsOnly()
    {
        Assert.True((ItemMask.equip & InventorySlotType.Weapon) != 0);
        Assert.True((ItemMask.equip & InventorySlotType.Bag) == 0);
    }
}
