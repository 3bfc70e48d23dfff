/// <summary>
/// Constant string names of gameplay screens and windows, from battle and inventory to shop,
/// storage and repair. Because each member is a const, its value is copied into calling code at
/// compile time, so changing a string takes effect only where callers are rebuilt. Member names and
/// their string values do not always match, so look up the value rather than the identifier.
/// </summary>
public static class GamePlayUI
{
    public const string battleScreen = "Battle";
    public const string inventoryWindow = "Inventory";
    public const string miniMapScreen = "MiniMap";
    public const string dialogWindow = "Dialog";
    public const string questStaffWindow = "Quest";
    public const string pauseScreen = "Pause";
    public const string dieScreen = "Die";
    public const string winScreen = "Win";
    public const string helpScreen = "Help";
    public const string Shop = "Shop";
    public const string questInventory = "QuestInventory";
    public const string Storage = "Storage";
    public const string UnlockHero = "UnlockHero";
    public const string InfoBoard = "InfoBoard";
    public const string UnlockInfo = "UnlockInfo";
    public const string ItemUnlockBoard = "ItemUnlockBoard";
    public const string SelectChapter = "SelectChapter";
    public const string RepairScreen = "RepairScreen";
}
