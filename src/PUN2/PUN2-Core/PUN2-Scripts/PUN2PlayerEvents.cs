using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using InventorySystem;
using ExitGames.Client.Photon;

/// <summary>
/// Data transfer object for placing a remote player in a room.
/// </summary>
public class RemotePlayerPlacementData
{
    public int viewId;
    public Vector3 spawnCoord;
    public CharacterType characterType;
    public int roomNumber;

    /// <summary>
    /// Four slots in wire order. FromObjs reads them by position with exact-type casts, so both
    /// methods must change together.
    /// </summary>
    public object[] ToObjs()
    {
        return new object[] { viewId, spawnCoord, characterType, roomNumber };
    }

    public static RemotePlayerPlacementData FromObjs(object[] objs)
    {
        RemotePlayerPlacementData data = new RemotePlayerPlacementData();
        int i = 0;
        data.viewId = (int)objs[i++];
        data.spawnCoord = (Vector3)objs[i++];
        data.characterType = (CharacterType)objs[i++];
        data.roomNumber = (int)objs[i++];
        return data;
    }
}

/// <summary>
/// Handles raising and receiving events relating to remote player actions.
/// </summary>
public class PUN2PlayerEvents : MonoBehaviour
{
    private PUN2Controller p2c;

    private void Awake()
    {
        p2c = GetComponent<PUN2Controller>();
    }

    /// <summary>
    /// Raises event when player drops an item that notifies other players
    /// </summary>
    /// <param name="itemData"></param>
    /// <param name="dropPosition"></param>
    /// <param name="droppedItemGuid"></param>
    public void RaisePlayerDropsItemEvent(ItemData itemData, Vector3 dropPosition, string droppedItemGuid)
    {
        if (!p2c.CanSendEvent)
        {
            return;
        }

        // This is a direct cast, so when the current location is not a Room it throws
        // InvalidCastException instead of returning.
        Room room = (Room)ZoneManager.Instance.actualLocation;

        // OnPlayerDropsItem reads room, position, item id, item guid in this order.
        object[] data = { room.Number, dropPosition, itemData.Id, droppedItemGuid};

        if (p2c.logVerbose)
        {
            DebugHelper.Orange("PUN2: Sending event: player drops item. RoomNumber: " + room.Number + ", itemId: " + itemData.Id + ", itemGuid: " + droppedItemGuid);
        }
        PhotonNetwork.RaiseEvent(4, data, p2c.CommonRaiseEventOpts, p2c.CommonSendOpts);
    }

    /// <summary>
    /// Raises event when a player changes room that notifies other players
    /// Will send along important information like viewId of the player aka who
    /// and the room number aka where.
    /// </summary>
    public void RaisePlayerChangeRoomEvent()
    {
        if (!p2c.CanSendEvent)
        {
            return;
        }

        UnitPlayer playerComponent = PlayerManager.instancePlayer;
        int viewId = playerComponent.photonView.ViewID;

        Room room = ZoneManager.Instance.actualLocation as Room;
        if (room == null)
        {
            Debug.LogError("PUN2: Player is not within a room. Cannot send change room event");
            return;
        }

        int roomNumber = room.Number;

        // OnPlayerChangeRoom reads view id, room number, position in this order.
        object[] data = { viewId, roomNumber, playerComponent.transform.position };

        if (p2c.logVerbose)
        {
            DebugHelper.Orange("PUN2: Sending event: player changes room. PlayerViewId: " + viewId + ", roomNumber: " + roomNumber);
        }
        PhotonNetwork.RaiseEvent(5, data, p2c.CommonRaiseEventOpts, p2c.CommonSendOpts);

        // Reached only after the event is raised. Both early returns leave the room unmarked.
        p2c.MarkRoomAsVisited(roomNumber);
    }

    /// <summary>
    /// Raises event that notifies all clients to instantiate a remote player when a player joins a given game or if this client is done
    /// loading and instantiating all players that preceeded it.
    /// </summary>
    /// <param name="localPlayerObj"></param>
    /// <param name="cType"></param>
    /// <param name="roomNumber"></param>
    public void RaiseRemotePlayerPlacementEvent(GameObject localPlayerObj, CharacterType cType, int roomNumber)
    {
        if (!p2c.CanSendEvent)
        {
            return;
        }

        PhotonView localPlayerPV = localPlayerObj.GetComponent<PhotonView>();
        RemotePlayerPlacementData rpd = new RemotePlayerPlacementData()
        {
            viewId = localPlayerPV.ViewID,
            spawnCoord = localPlayerObj.transform.position,
            characterType = cType,
            roomNumber = roomNumber
        };

        if (p2c.logDetailed)
        {
            DebugHelper.Orange("PUN2: Sending remote player placement event. PlayerViewId: " + localPlayerPV.ViewID + ", characterType: " + cType);
        }
        // Decoded by OnPlayerInstantiation through RemotePlayerPlacementData.FromObjs.
        PhotonNetwork.RaiseEvent(0, rpd.ToObjs(), p2c.CommonRaiseEventOpts, p2c.CommonSendOpts);
    }

    /// <summary>
    /// Event that tells this client that a remote player needs to be instantiated and how
    /// </summary>
    /// <param name="photonEvent"></param>
    public void OnPlayerInstantiation(EventData photonEvent)
    {
        RemotePlayerPlacementData rpd = RemotePlayerPlacementData.FromObjs((object[])photonEvent.CustomData);
        
        if (p2c.logDetailed)
        {
            DebugHelper.Orange("PUN2: Callback to instantiate remote player with viewId " + rpd.viewId);
        }

        ZoneManager.Instance.PlaceRemotePlayer(rpd);
    }

    /// <summary>
    /// Player calls this on remote clients when a remote player changes room.
    /// </summary>
    /// <param name="photonEvent"></param>
    public void OnPlayerChangeRoom(EventData photonEvent)
    {
        object[] data = (object[])photonEvent.CustomData;
        int playerViewId = (int)data[0];

        if (p2c.logDetailed)
        {
            DebugHelper.Orange("PUN2 Callback: remote player with viewId " + playerViewId + " changes room");
        }

        // Events for a view id this client has not instantiated are dropped, not queued.
        PhotonView pv = PhotonView.Find(playerViewId);
        if (pv == null)
        {
            if (p2c.logDetailed)
                Debug.LogWarning("PUN2: Remote player with ViewId " + playerViewId + " is not found");
            return;
        }

        UnitPlayer up = pv.GetComponent<UnitPlayer>();
        if (up == null)
        {
            if (p2c.logDetailed)
                Debug.LogWarning("PUN2: No UnitPlayer component found on remote player with ViewId " + playerViewId);
            return;
        }

        int roomNumber = (int)data[1];
        Vector3 spawnPosition = (Vector3)data[2];
        ZoneManager.Instance.OnRemotePlayerChangeRoom(up, roomNumber, spawnPosition);
    }

    /// <summary>
    /// Player calls this on remote clients when a remote player drops an item at a given coordinate
    /// </summary>
    /// <param name="photonEvent"></param>
    public void OnPlayerDropsItem(EventData photonEvent)
    {
        object[] data = (object[])photonEvent.CustomData;
        int roomNumber = (int)data[0];
        Vector3 dropPos = (Vector3)data[1];
     
        // Unknown item ids are dropped before the room is looked up.
        ItemData itemData = DataBaseManager.GetItem((string)data[2]);
        if (itemData == null)
        {
            Debug.LogWarning("Item data is null");
            return;
        }

        // Each drop event creates a stack of one.
        SlotItem slotItem = new SlotItem(itemData, 1);

        string droppedItemGuid = (string)data[3];
        if (p2c.logVerbose)
        {
            DebugHelper.Orange("PUN2 Callback: remote player drops item. RoomNumber: "
                + roomNumber + ", itemId: " + itemData.Id + ", itemGuid: " + droppedItemGuid);
        }

        Room room = ZoneManager.Instance.GetRoomByNumber(roomNumber);
        if (room == null)
        {
            if (p2c.logVerbose)
                Debug.LogWarning("Room number " + roomNumber + " is not found");
            return;
        }

        ItemDroperHelper.DropItemAt(slotItem, room, dropPos, droppedItemGuid);
    }
}
