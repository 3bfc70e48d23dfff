/*
 * Places dropped item objects on the floor of a location around a drop point, reserves the space
 * they take in the location's PickableMap and registers them with the minimap. DropItems searches
 * rings of growing radius at shuffled angles for spots that pass CheckPosition, retries with
 * occupancy ignored, then stacks any leftovers at one fallback point before animating the items
 * out from the drop point. DropSlotItem and DropItemOnPlayer build the object from a SlotItem and
 * go through DropItems, while DropItemAt places one at an exact spot without checks.
 * lastDroppedPosition is static state shared by these drops.
 */
using InventorySystem;
using Localization;
using System;
using UnityEngine;

public static class ItemDroperHelper
{
    const float distanceStep = 0.5f;
    const int maxDistanceSteps = 6;
    /// <summary>
    /// Floor-projected position of the latest item placed at a searched spot in DropItems or by
    /// DropItemAt; the fallback placement does not update it.
    /// </summary>
    public static Vector3 lastDroppedPosition = new Vector3();

    public static GameObject[] DropItems(
        GameObject[] items,
        ILocation location,
        Vector3 worldPositionDroper,
        ThreadRandom random = null)
    {
        // Pass 0 needs a free rect in PickableMap; pass 1 repeats the search with occupancy
        // ignored, so items may overlap but must still pass the room checks.
        const int numSteps = 2;
        worldPositionDroper = AngleHelper.OnFloor(worldPositionDroper);

        int droppedItem = 0;
        if (droppedItem < items.Length) // Dropping
        {
            for (int stepNum = 0; stepNum < numSteps; stepNum++)
            {
                // Radii run 0.5, 1.0 … 3.0 units (distanceStepIter times distanceStep), each ring
                // using a freshly shuffled angle order.
                for (int distanceStepIter = 1; distanceStepIter <= maxDistanceSteps; distanceStepIter++)
                {
                    if (droppedItem >= items.Length) break;
                    float[] angles = AngleHelper.GetAngles16();
                    float distance = distanceStepIter * distanceStep;
                    ArrayHelper.ShuffleArray(angles, random);

                    for (int angleIter = 0; angleIter < angles.Length; angleIter++)
                    {
                        if (droppedItem >= items.Length) break;
                        float angle = angles[angleIter];
                        // On the inner rings 0.5, 1.0 and 1.5 (all under 2) angles strictly
                        // between 45 and 135 are skipped; from 2.0 outward every angle is tried.
                        if (distance < 2f &&
                            angle > 45 &&
                            angle < 135)
                            continue;
                        var item = items[droppedItem];

                        Vector3 dropPos = AngleHelper.GetPosVector3(worldPositionDroper, angle, distance);

                        // The item is moved to the candidate first so its renderer bounds describe
                        // the rect being tested; a rejected item stays there until the next
                        // candidate moves it.
                        item.transform.position = dropPos;
                        var renderer = item.GetComponent<Renderer>();
                        Vector2 min = renderer.bounds.min;
                        Vector2 max = renderer.bounds.max;

                        bool ignorePickableMap = stepNum > 0;

                        if (!CheckPosition(dropPos, location, min, max, ignorePickableMap))
                        {
                            Debug.DrawLine(worldPositionDroper, dropPos, Color.red, 20f);
                            continue;
                        }

                        Debug.DrawLine(min, max, Color.cyan, 15f);

                        lastDroppedPosition = AngleHelper.OnFloor(dropPos);
                        item.transform.position = lastDroppedPosition;
                        item.transform.SetParent(location.PickableItemsContainer);

                        // Reserving the rect makes the spot count as taken for later items in pass
                        // 0 of this and other drops.
                        location.PickableMap.TakeRect(min, max);
                        MiniMap.Instance.AddPickableObj(item.transform);
                        droppedItem++;
                    }
                }
            }

            // Failed to drop on any spot - kind of hard. Lets just place it near dropper at any free position
            Vector3 fallbackPos = location is Room fallbackRoom ? fallbackRoom.GetClosestWalkablePoint(worldPositionDroper) : worldPositionDroper;
            // Items left after both passes all go to the same spot, the closest walkable point for
            // a Room or the drop point otherwise, with no occupancy check.
            while (droppedItem < items.Length)
            {
                var item = items[droppedItem];
                item.transform.position = AngleHelper.OnFloor(fallbackPos);
                item.transform.SetParent(location.PickableItemsContainer);
                var renderer = item.GetComponent<Renderer>();
                Vector2 min = renderer.bounds.min;
                Vector2 max = renderer.bounds.max;
                location.PickableMap.TakeRect(min, max);
                MiniMap.Instance.AddPickableObj(item.transform);
                droppedItem++;

                if (droppedItem >= items.Length) break;
            }
        }

        // Animates from the floor-projected drop point to each item's final position; items
        // lacking DroppableObject are logged and skipped.
        AnimateItems(items, worldPositionDroper);

        return items;
    }

    /// <summary>
    /// Returns the guid of the new object as a string; placement goes through DropItems without a
    /// ThreadRandom.
    /// </summary>
    public static string DropSlotItem(SlotItem item, ILocation location, Vector3 worldPositionDroper)
    {
        var prefab = ChestItemUtility.DroppableItem;

        var droppingObj = UnityEngine.Object.Instantiate(prefab);
        var logic = droppingObj.GetComponent<PickableObject>();
        logic.Initialize(item);
        if (item.data.isBlocking)
            ZoneManager.Instance.RegisterQuestObject(logic.transform);

        DropItems(new[] { droppingObj }, location, worldPositionDroper);

        return logic.guid.ToString();
    }

    public static void DropItemAt(SlotItem item, ILocation location, Vector3 dropPosition, string itemGuid)
    {
        var prefab = ChestItemUtility.DroppableItem;

        var droppingObj = UnityEngine.Object.Instantiate(prefab);
        var logic = droppingObj.GetComponent<PickableObject>();
        logic.Initialize(item);
        // Overwrites the guid produced by Initialize with itemGuid.
        logic.SetGuid(itemGuid);
        if (item.data.isBlocking)
            ZoneManager.Instance.RegisterQuestObject(logic.transform);

        // Unlike DropSlotItem, the position is used as given, with no floor projection, position
        // checks or animation, though the rect is still reserved.
        lastDroppedPosition = dropPosition;
        logic.transform.position = lastDroppedPosition;
        logic.transform.SetParent(location.PickableItemsContainer);

        var renderer = logic.GetComponent<Renderer>();
        Vector2 min = renderer.bounds.min;
        Vector2 max = renderer.bounds.max;
        location.PickableMap.TakeRect(min, max);
        MiniMap.Instance.AddPickableObj(logic.transform);
    }

    public static void DropItemOnPlayer(SlotItem item)
    {
        DropSlotItem(item, ZoneManager.Instance.actualLocation, PlayerManager.instancePlayer.transform.position);
    }

    /// <summary>
    /// Null data cannot be dropped; non-blueprints always can; a weapon or item blueprint can be
    /// dropped only while the profile does not already have it.
    /// </summary>
    public static bool CanDropItem(ItemData data)
    {
        if (data == null)
        {
            return false;
        }

        var itemType = data.Type;
        if ((itemType != ItemType.WeaponBlueprint && itemType != ItemType.ItemBlueprint) ||
            !PlayerProfileController.HasBlueprint(data.Id, data.Type))
            return true;

        return false;
    }

    /// <summary>
    /// For a Room, the min corner must lie within the room and both min and max corners must be
    /// walkable once projected to the floor; other location types skip these checks. Unless
    /// ignorePickableMap is set, the rect must also be free in PickableMap.
    /// </summary>
    private static bool CheckPosition
        (Vector3 checkPos, ILocation location, Vector2 min, Vector2 max, bool ignorePickableMap = false)
    {
        var room = location as Room;
        if (room != null)
        {
            if (!room.IsPointWithinRoomWC(min))
                return false;

            if (!room.IsPointWalkableFC(AngleHelper.OnFloor((Vector3)min)))
                return false;

            if (!room.IsPointWalkableFC(AngleHelper.OnFloor((Vector3)max)))
                return false;
        }

        if (!ignorePickableMap && !location.PickableMap.IsRectFree(min, max))
            return false;

        return true;
    }

    private static void AnimateItems(GameObject[] droppedItems, Vector3 position)
    {
        // callback stays null, so AnimateDrop gets no callback for any item.
        ItemDropperAnimationCallback callback = null;
        foreach (var animatedObject in droppedItems)
        {
            if (animatedObject == null) continue;
            var droppableObject = animatedObject.GetComponent<DroppableObject>();
            if (droppableObject == null)
            {
                Debug.LogError("DroppableObject is not found in " + animatedObject.name);
                continue;
            }

            droppableObject.AnimateDrop(position, animatedObject.transform.position, callback);
        }
    }
}
