using System;
using GamePlayEvents;
using UnityEngine;

/// <summary>
/// An item and how many of it (a recipe's cost or result).
/// </summary>
[Serializable]
public class ItemValuePair
{
    public ItemData item;
    public int value = 1;
}

/// <summary>
/// Printer recipe: the items it takes (resources from storage first, then storage and bag) and the items it makes
/// (UICraftingWindow). Learnt by picking it up (profile blueprints.items).
/// </summary>
[CreateAssetMenu(fileName = "ItemName", menuName = "ItemsData/ItemBlueprint")]
public class ItemBlueprint : ItemData
{
    [Header("Рецепт")]
    public ItemValuePair[] costItems = new ItemValuePair[0];
    public ItemValuePair[] resultItems = new ItemValuePair[0];

    [Tooltip("События после создания предмета")]
    public GamePlayEvent[] onCraftEvents;

    public ItemBlueprint()
    {
        Type = ItemType.ItemBlueprint;
        lootType = LootType.Blueprints;
        isSellable = false;
    }
}

// The crafting screen and the pickable objects name these namespaces of recipe and blueprint code; the recipe
// types themselves (ItemBlueprint, ItemValuePair) are global, as their other users need.
namespace InventorySystem.Recipes
{
}

namespace BlueprintFlow.BlueprintData
{
}
