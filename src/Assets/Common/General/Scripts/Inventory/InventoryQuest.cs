/*
 * Bit-flag inventory slot types, plus constant masks that group several of them.
 */
using System;

[Serializable]
[Flags]
public enum InventorySlotType
{
    Bag = 1,
    Weapon = 2,
    Special = 4,
    Head = 8,
    Body = 16,
    Legs = 32,
    Amulet = 64,
    Belt = 128,
    Key = 256,
    WeaponPart = 512
}

namespace InventorySystem
{
    public static class ItemMask
    {
        /// <summary>
        /// Covers Weapon, Special, Body, Legs and Amulet but not Head, Belt, Bag, Key or
        /// WeaponPart; its value is 2+4+16+32+64 = 118.
        /// </summary>
        public const InventorySlotType equip = InventorySlotType.Weapon | InventorySlotType.Special | InventorySlotType.Body | InventorySlotType.Legs | InventorySlotType.Amulet;
        public const InventorySlotType weapon = InventorySlotType.Weapon;
        public const InventorySlotType bag = InventorySlotType.Bag;
        public const InventorySlotType belt = InventorySlotType.Belt;
    }
}
