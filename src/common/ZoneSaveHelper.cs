/*
 * Collects a save snapshot of the current zone: generation seed, zone name, minimap mode, per-room
 * state for visited rooms, and the player's room and local position. GetSaveData returns null when
 * no ZoneGenerationManager is present; otherwise it reads the ZoneManager, MiniMap and
 * PlayerManager singletons. Each visited room records opened chests by index, loose pickable items
 * and mini-quest flags.
 */
using System.Collections.Generic;
using UnityEngine;


public static class ZoneSaveHelper
{
    
    public static ZoneSaveData GetSaveData()
    {
        ZoneGeneration.ZoneGenerationManager generationManager = ZoneGeneration.ZoneGenerationManager.Instance;
        // Unity's null check covers a destroyed manager as well as a missing one. In either case
        // no snapshot is made.
        if (generationManager == null || generationManager.gameObject == null) return null;
        
        ZoneManager zoneManager = ZoneManager.Instance;

        ZoneSaveData data = new ZoneSaveData
        {
            seed = generationManager.CurrentSeed,
            seedIsSaved = generationManager.SeedIsSet,
            zoneName = zoneManager.ZoneConfig.name,
            isShowAllMap = MiniMap.Instance.isShowingAll,
            rooms = GetRoomSaveData(),
            questsActivated = QuestsActivated(zoneManager.roomCatalog)
        };

        
        // Save player part

        Room room = zoneManager.actualLocation as Room;
        // A location that is not a Room is saved as room number 0.
        data.playerData = new PlayerSaveData
        {
            RoomNumber = room != null ? room.Number : 0,
            playerLocalPosition = PlayerManager.instancePlayer.transform.localPosition
        };

        return data;
    }

    private static RoomSaveData[] GetRoomSaveData()
    {
        List<RoomSaveData> roomData = new List<RoomSaveData>(); 
        foreach (Room room in ZoneManager.Instance.roomCatalog)
        {
            // Rooms never visited are left out entirely, so their numbers are absent from the
            // array.
            if (room.IsVisited)
                roomData.Add(GetRoomSaveDataOfRoom(room));
        }

        // When no room is visited, the result is an empty array, not null.
        return roomData.ToArray();
    }

    private static RoomSaveData GetRoomSaveDataOfRoom(Room room)
    {
        RoomSaveData r = new RoomSaveData();
        r.number = room.Number;
        r.isVisited = room.IsVisited;
        r.isLiveMonsters = room.IsLiveMonsters;

        //Save Chest activate
        List<int> chestOpened = new List<int>();
        List<Chest> chests = room.GetAllChests();
        // Chests are stored as indexes in GetAllChests' order, for example [0, 2] when the first
        // and third chests are open. Restoring needs the same order.
        for (int j = 0; j < chests.Count; j++)
            if (chests[j].isActivate)
                chestOpened.Add(j);
        
        //Save Item's on area
        List<PickableItemData> items = new List<PickableItemData>();
        // Only the direct children of PickableItemsContainer are visited. Children whose type has
        // no case below return null and are dropped.
        foreach (Transform pickableTransform in room.PickableItemsContainer)
        {
            PickableItemData itemData = GetPickableItemData(pickableTransform.gameObject); 
            if (itemData != null) items.Add(itemData);
        }
        
        // Save Mini Quests
        if (room.GetComponentInChildren<DisposableStorage>(true)?.isActivate == true) r.isActivateDisposableStorage = true;
        
        // As with the DisposableStorage check above, the true argument also searches inactive
        // children. Without a MiniQuestHelper, miniQuestActivated keeps its default.
        MiniQuestHelper miniQuest = room.GetComponentInChildren<MiniQuestHelper>(true);
        if (miniQuest != null) r.miniQuestActivated = miniQuest.IsActivate;
        
        //result save
        r.chestsOpened = chestOpened.ToArray();
        r.pickableItems = items.ToArray();

        return r;
    }

    private static PickableItemData GetPickableItemData(GameObject gObject)
    {
        PickableObject pickableObject = gObject.GetComponent<PickableObject>();
        // Item and Blueprint entries save an item id, and Money and Intelligence entries save an
        // amount. Every entry also keeps its local position inside the container.
        switch (pickableObject.Type)
        {
            case PickableItemData.TypeItem.Item:
            {
                return new PickableItemData
                {
                    typeItem = PickableItemData.TypeItem.Item,
                    itemId = pickableObject.itemObj.item.data.Id,
                    itemLocalPosition = gObject.transform.localPosition
                };
            }
            case PickableItemData.TypeItem.Money:
            {
                Money moneyItem = pickableObject as Money;
                return new PickableItemData
                {
                    typeItem = PickableItemData.TypeItem.Money,
                    amount = moneyItem.amount,
                    itemLocalPosition = gObject.transform.localPosition
                };
            }
            
            case PickableItemData.TypeItem.Intelligence:
            {
                Intelligence intelligenceItem = pickableObject as Intelligence;
                return new PickableItemData
                {
                    typeItem = PickableItemData.TypeItem.Intelligence,
                    amount = intelligenceItem.amount,
                    itemLocalPosition = gObject.transform.localPosition
                };
            }
            case PickableItemData.TypeItem.Blueprint:
            {
                return new PickableItemData
                {
                    typeItem = PickableItemData.TypeItem.Blueprint,
                    itemId = pickableObject.itemObj.item.data.Id,
                    itemLocalPosition = gObject.transform.localPosition
                };
            }
            default: return null;
        }
    }

    private static List<string> QuestsActivated(Room[] roomCatalog)
    {
        return new List<string>();
    }
}
