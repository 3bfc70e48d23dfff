using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using ExitGames.Client.Photon;
using System.Collections.Generic;

/// <summary>
/// Data transfer object for enemy state change event.
/// </summary>
public class EnemyStateData
{
    public string enemyGuid;
    public int roomNumber;

    public Vector3 enemyStartPos;

    public string stateName;
    public int stateSeed;

    public int closestPlayerViewId;

    public bool isAimedByPlayer;
    public bool isAttackedByPlayer;
    public int playerAttackSector;

    public int[] attackSectors;

    public double timeStamp;

    /// <summary>
    /// The slot order here is the wire format. FromObjs reads the same eleven slots by position, so
    /// any added or reordered field must change in both methods together.
    /// </summary>
    public object[] ToObjs()
    {
        return new object[] { enemyGuid, roomNumber, enemyStartPos, stateName, stateSeed, closestPlayerViewId,
            isAimedByPlayer, isAttackedByPlayer, playerAttackSector, attackSectors, timeStamp};
    }

    /// <summary>
    /// Each slot is unboxed to its exact type, so a sender that boxes a different numeric type (a
    /// float for timeStamp, say) throws InvalidCastException. An array shorter than eleven slots
    /// throws IndexOutOfRangeException.
    /// </summary>
    public static EnemyStateData FromObjs(object[] objs)
    {
        int i = 0;

        // Object initializer assignments run in written order, so i steps from 0 to 10 in the same
        // order ToObjs wrote the slots.
        return new EnemyStateData()
        {
            enemyGuid = (string)objs[i++],
            roomNumber = (int)objs[i++],
            enemyStartPos = (Vector3)objs[i++],
            stateName = (string)objs[i++],
            stateSeed = (int)objs[i++],
            closestPlayerViewId = (int)objs[i++],
            isAimedByPlayer = (bool)objs[i++],
            isAttackedByPlayer = (bool)objs[i++],
            playerAttackSector = (int)objs[i++],
            attackSectors = (int[])objs[i++],
            timeStamp = (double)objs[i++],
        };
    }
}

/// <summary>
/// Class for handling all Photon events associated with enemies, which includes
/// - enemy movement
/// - enemy state change
/// - enemy actions
/// - request enemy state (when a player becomes a new enemy master)
/// - restore enemies each time player starts/restarts game
/// </summary>
public class PUN2EnemyEvents : MonoBehaviour
{
    /// <summary>
    /// Channel for serializing data sent/received by raise event calls for the Enemy class. This allows these events
    /// to be processed separately from other events on the main channel (channel 0)
    /// </summary>
    private const int EnemyEventsChannel = 1;

    /// <summary>
    /// Send options for all enemy events.
    /// Uses Unreliable mode (UDP) and channel EnemyEventsChannel (see comment for this variable as well)
    /// </summary>
    private readonly SendOptions EnemySendEventsOpts = new SendOptions() { DeliveryMode = DeliveryMode.Unreliable, Channel = EnemyEventsChannel };

    private PUN2Controller p2c;

    /// <summary>
    /// It is important for players to agree on who is the owner of an enemy
    /// To settle that dispute, each client writes down its photon player id into enemyOwnerVolunteers (see below)
    /// and wait for one second
    /// After that the master client picks a photon player id from enemyOwnerVolunteers and sends the event to 
    /// all other players that notifies them about who is the current owner of the enemy
    /// </summary>
    private Dictionary<string, EnemyOwnerVolunteers> enemyOwnerVolunteers = new Dictionary<string, EnemyOwnerVolunteers>();

    /// <summary>
    /// Wrapped in custom class to make code more readable
    /// </summary>
    private class EnemyOwnerVolunteers
    {
        /// <summary>
        /// Length, in seconds of Time.time, of the window during which volunteers are accepted for
        /// one enemy.
        /// </summary>
        private const float CollectVolunteersTime = 1f;

        public string enemyGuid { get; private set; }
        public int enemyRoom { get; private set; }

        private float startTime;

        public bool IsVolunteerSelected { get; private set; }

        private List<int> playerIds = new List<int>();

        public EnemyOwnerVolunteers(string enemyGuid, int enemyRoom)
        {
            this.enemyGuid = enemyGuid;
            this.enemyRoom = enemyRoom;
            // The window opens when the first volunteer event for the enemy arrives. An entry
            // created at Time.time 10.0 closes at 11.0.
            this.startTime = Time.time;
        }

        public bool IsCollectTimeOver
        {
            get { return Time.time >= startTime + CollectVolunteersTime;  }
        }

        /// <summary>
        /// Used by master only to determine who should be the new owner of an enemy, will
        /// set IsVolunteerSelected to true and then return a random member of playerIds
        /// </summary>
        /// <returns></returns>
        public int GetRandomVolunteer()
        {
            // This is set even when nobody volunteered, so the caller must clear it through
            // RestartTimer to get another round.
            IsVolunteerSelected = true;
            // Photon actor numbers start at 1, so 0 is free to mean no volunteer.
            // OnSetClientAsEnemyOwner also rejects 0.
            if (playerIds.Count == 0)
            {
                return 0; //Return 0 to indicate no player volunteered
            }
            // The int overload excludes the upper bound, so the index always lies in 0..Count-1.
            int rand = Random.Range(0, playerIds.Count);
            return playerIds[rand];
        }

        public void AddVolunteer(int playerId)
        {
            // Late and duplicate volunteers are ignored, so each actor counts once and the draw is
            // uniform over distinct actors.
            if (!IsCollectTimeOver && !playerIds.Contains(playerId))
            {
                playerIds.Add(playerId);
            }
        }

        public void RestartTimer()
        {
            // Opens a fresh one-second window. Volunteers already in the list stay in it.
            IsVolunteerSelected = false;
            startTime = Time.time;
        }
    }

    public enum EnemyKeyType
    {
        IsKilled = 0,
        DeadBodyCoord = 1
    }

    private void Awake()
    {
        p2c = GetComponent<PUN2Controller>();
    }

    private void Update()
    {
        if (!p2c.eventsOn)
        {
            return;
        }

        // Other clients also fill enemyOwnerVolunteers when they receive volunteer events, but
        // only the master client picks from it.
        if (!PhotonNetwork.IsMasterClient)
        {
            return;
        }

        foreach (var volunteers in enemyOwnerVolunteers)
        {
            var volunteer = volunteers.Value;
            // IsVolunteerSelected stops the master from raising the owner event again every frame.
            // It stays set until an ownership handler removes the entry.
            if (volunteer.IsCollectTimeOver && !volunteer.IsVolunteerSelected)
            {
                int photonId = volunteer.GetRandomVolunteer();
                if (photonId == 0)
                {
                    // With no volunteers, no owner is assigned and the enemy waits another full
                    // window.
                    volunteer.RestartTimer();
                }
                else
                {
                    RaiseSetClientAsEnemyOwnerEvent(photonId, volunteer.enemyGuid, volunteer.enemyRoom);
                }
            }
        }
    }

    /// <summary>
    /// Gets the enemy key that should be used in custom room properties,
    /// specifically with room.CustomProperties[EnemyKey + enemyGuid]
    /// See PUN 2 documentation for details
    /// </summary>
    /// <param name="enemyGuid"></param>
    /// <param name="keyType"></param>
    /// <returns></returns>
    public string GetEnemyKey(string enemyGuid, EnemyKeyType keyType)
    {
        string t;
        // Keys take the form enemy_<letter>_<guid>. For guid "a1" the kill flag is "enemy_k_a1"
        // and the body coordinate is "enemy_b_a1". Changing a letter orphans keys already stored
        // in the room.
        switch (keyType)
        {
            case EnemyKeyType.IsKilled:
                t = "k";
                break;
            case EnemyKeyType.DeadBodyCoord:
                t = "b";
                break;
            default:
                // Any enum value not listed here throws, so a new EnemyKeyType needs its own
                // letter.
                throw new System.Exception("Unknow key type");
        }

        return "enemy_" + t + "_" + enemyGuid;
    }

    /// <summary>
    /// Returns true if an enemy has been killed previously 
    /// </summary>
    /// <param name="enemyGuid"></param>
    /// <param name="lastCoord"></param>
    /// <returns></returns>
    public bool IsEnemyKilled(string enemyGuid, out Vector3 lastCoord)
    {
        // lastCoord stays zero on every path that returns false.
        lastCoord = Vector3.zero;
        // Requires an active room, because CurrentRoom is read without a null check.
        Hashtable ht = PhotonNetwork.CurrentRoom.CustomProperties;
        string key = GetEnemyKey(enemyGuid, EnemyKeyType.IsKilled);
        if (ht.ContainsKey(key))
        {
            // Stored as a boxed bool by MarkEnemyAsKilled and UnmarkEnemyAsKilled. Any other
            // stored type fails this cast.
            bool isKilled = (bool)ht[key];
            if (isKilled)
            {
                key = GetEnemyKey(enemyGuid, EnemyKeyType.DeadBodyCoord);
                if (ht.ContainsKey(key))
                {
                    lastCoord = (Vector3)ht[key];
                }
                else
                {
                    Debug.LogError("Enemy is marked as killed but no coordinate of dead body is recorded in room properties");
                    // A kill flag without a body coordinate is reported as not killed, so true is
                    // never paired with the default zero coordinate.
                    return false;
                }
            }
            return isKilled;
        }

        return false;
    }

    /// <summary>
    /// Marks given enemy as killed in room properties
    /// </summary>
    /// <param name="enemyGuid"></param>
    /// <param name="lastCoord"></param>
    public void MarkEnemyAsKilled(string enemyGuid, Vector3 lastCoord)
    {
        Photon.Realtime.Room room = PhotonNetwork.CurrentRoom;
        Hashtable changedProps = new Hashtable();
        // The flag and the coordinate go out in one SetCustomProperties call. This matches
        // IsEnemyKilled, which treats a flag without a coordinate as not killed.
        changedProps.Add(GetEnemyKey(enemyGuid, EnemyKeyType.IsKilled), true);
        changedProps.Add(GetEnemyKey(enemyGuid, EnemyKeyType.DeadBodyCoord), lastCoord);

        room.SetCustomProperties(changedProps);
    }

    /// <summary>
    /// Unmarks a given enemy as killed in room properties
    /// </summary>
    /// <param name="enemyGuid"></param>
    public void UnmarkEnemyAsKilled(string enemyGuid)
    {
        Hashtable ht = PhotonNetwork.CurrentRoom.CustomProperties;

        string key = GetEnemyKey(enemyGuid, EnemyKeyType.IsKilled);
        // Nothing is sent for an enemy that was never marked.
        if (ht.ContainsKey(key))
        {
            Photon.Realtime.Room room = PhotonNetwork.CurrentRoom;
            Hashtable changedProps = new Hashtable();
            // The flag is set to false rather than removed, and the body coordinate stays.
            // IsEnemyKilled ignores the coordinate while the flag is false.
            changedProps.Add(key, false);

            room.SetCustomProperties(changedProps);
        }
    }

    /// <summary>
    /// Raises event that sends enemy destination coordinates to other players
    /// </summary>
    /// <param name="enemyGuid"></param>
    /// <param name="enemyRoom"></param>
    /// <param name="destPoint"></param>
    /// <param name="timeStamp"></param>
    public void RaiseSendEnemyDestinationEvent(string enemyGuid, int enemyRoom, Vector3 destPoint, double timeStamp)
    {
        if (!p2c.CanSendEvent)
        {
            return;
        }

        // The layout must match OnReceiveEnemyDestination: guid, room, position, timestamp. A zero
        // timestamp makes receivers drop the event.
        object[] data = new object[] { enemyGuid, enemyRoom, destPoint, timeStamp };
        // Sent unreliably on the enemy channel, so a lost destination is not resent.
        PhotonNetwork.RaiseEvent(11, data, p2c.ReOptsDoNotCache, EnemySendEventsOpts);
    }

    /// <summary>
    /// Raises event that sends confirmation of ownership to other players (does not include the destination client)
    /// </summary>
    /// <param name="playerId">ID of the client that should become the owner of enemy</param>
    /// <param name="enemyGuid"></param>
    /// <param name="enemyRoom"></param>
    public void RaiseConfirmEnemyOwnershipEvent(int playerId, string enemyGuid, int enemyRoom)
    {
        if (!p2c.CanSendEvent)
        {
            return;
        }

        // Read back by OnConfirmEnemyOwnership in this order. A playerId of 0 is discarded there.
        object[] data = new object[] { playerId, enemyGuid, enemyRoom };
        if (p2c.logVerbose)
        {
            DebugHelper.Orange("PUN2: Sending ConfirmEnemyOwnership. PlayerId: " + playerId + ", enemyGuid: " + enemyGuid + ", room: " + enemyRoom);
        }
        PhotonNetwork.RaiseEvent(10, data, p2c.ReOptsDoNotCache, p2c.SendOptsUnreliable);
    }

    /// <summary>
    /// Raises event that sends information about an enemy changing state following AI logic to other players
    /// </summary>
    /// <param name="esd"></param>
    public void RaiseEnemyChangeStateEvent(EnemyStateData esd)
    {
        if (!p2c.CanSendEvent)
        {
            return;
        }

        if (p2c.logVerbose)
        {
            DebugHelper.Orange("PUN2: Sending event: enemy changes state. EnemyGuid: " + esd.enemyGuid + ", roomNumber: " + esd.roomNumber);
        }
        // The payload is the eleven-slot EnemyStateData layout, decoded by OnEnemyChangeState.
        PhotonNetwork.RaiseEvent(6, esd.ToObjs(), p2c.ReOptsDoNotCache, EnemySendEventsOpts);
    }

    /// <summary>
    /// Raises event that asks the current owner of enemy to send its current state
    /// </summary>
    /// <param name="enemyGuid"></param>
    /// <param name="enemyRoom"></param>
    public void RaiseGetEnemyStateEvent(string enemyGuid, int enemyRoom)
    {
        if (!p2c.CanSendEvent)
        {
            return;
        }

        if (p2c.logVerbose)
        {
            DebugHelper.Orange("PUN2: Sending event: owned enemy requests current state. EnemyGuid: " + enemyGuid + ", roomNumber: " + enemyRoom);
        }

        // OnEnemyRequestState reads the guid, then the room number. An empty guid is discarded
        // there.
        object[] data = new object[] { enemyGuid, enemyRoom };
        PhotonNetwork.RaiseEvent(7, data, p2c.ReOptsDoNotCache, p2c.CommonSendOpts);
    }

    /// <summary>
    /// Raises event that kills an enemy on other clients
    /// </summary>
    /// <param name="enemyGuid"></param>
    /// <param name="roomNumber"></param>
    public void RaiseKillEnemyEvent(string enemyGuid, int roomNumber)
    {
        if (!p2c.CanSendEvent)
        {
            return;
        }

        object[] data = new object[] { enemyGuid, roomNumber };
        if (p2c.logVerbose)
        {
            DebugHelper.Orange("PUN2: Sending event: kill enemy. EnemyGuid: " + enemyGuid + ", roomNumber: " + roomNumber);
        }
        PhotonNetwork.RaiseEvent(13, data, p2c.ReOptsAll, p2c.CommonSendOpts);
    }

    /// <summary>
    /// Raises event that resurrects all enemies in a given room on other clients
    /// </summary>
    /// <param name="roomNumber"></param>
    public void RaiseEnemyResurrectionEvent(int roomNumber)
    {
        if (!p2c.CanSendEvent)
        {
            return;
        }

        object[] data = new object[] { roomNumber };
        PhotonNetwork.RaiseEvent(12, data, p2c.ReOptsDoNotCache, p2c.CommonSendOpts);
    }

    /// <summary>
    /// Raises event that notifies given client that it should own an enemy
    /// and notify other clients that they don't own it
    /// </summary>
    /// <param name="playerId"></param>
    /// <param name="enemyGuid"></param>
    /// <param name="enemyRoomNumber"></param>
    public void RaiseSetClientAsEnemyOwnerEvent(int playerId, string enemyGuid, int enemyRoomNumber)
    {
        if (!p2c.CanSendEvent)
        {
            return;
        }

        // OnSetClientAsEnemyOwner reads player, guid, room in this order. The chosen actor becomes
        // owner and every other receiver marks the enemy as owned.
        object[] data = new object[] { playerId, enemyGuid, enemyRoomNumber };

        if (p2c.logVerbose)
            DebugHelper.Orange("PUN2: Sending SetClientAsEnemyOwner. EnemyGuid: " + enemyGuid + ", roomNumber: " + enemyRoomNumber + ", playerId: " + playerId);

        PhotonNetwork.RaiseEvent(9, data, p2c.ReOptsAllDoNotCache, p2c.CommonSendOpts);
    }

    /// <summary>
    /// Raises event that notifies master client that a client is volunteering to own a given enemy
    /// </summary>
    /// <param name="enemyGuid"></param>
    /// <param name="roomNumber"></param>
    /// <param name="playerId"></param>
    public void RaiseVolunteerForEnemyOwnerEvent(string enemyGuid, int roomNumber, int playerId)
    {
        if (!p2c.CanSendEvent)
        {
            return;
        }

        // The order differs from the ownership events: guid, room, then player, as
        // OnVolunteerForEnemyOwner expects.
        object[] data = new object[] { enemyGuid, roomNumber, playerId };
        if (p2c.logVerbose)
        {
            DebugHelper.Orange("PUN2: Volunteer For Enemy Master. EnemyGuid: " + enemyGuid + ", roomNumber: " + roomNumber + ", playerId: " + playerId);
        }

        PhotonNetwork.RaiseEvent(8, data, p2c.ReOptsAllDoNotCache, p2c.CommonSendOpts);
    }

    public void OnEnemyChangeState(EventData photonEvent)
    {
        object[] data = (object[])photonEvent.CustomData;
        EnemyStateData esd = EnemyStateData.FromObjs(data);

        if (p2c.logVerbose)
        {
            DebugHelper.Orange("PUN2 Received enemy change state event. EnemyGuid: " + esd.enemyGuid + ", roomNumber: " + esd.roomNumber);
        }

        Room room = ZoneManager.Instance.GetRoomByNumber(esd.roomNumber);
        if (room == null)
        {
            if (p2c.logVerbose)
                Debug.LogWarning("Room number " + esd.roomNumber + " is not found");
            return;
        }

        room.ChangeEnemyState(esd);
    }

    public void OnEnemyRequestState(EventData photonEvent)
    {
        object[] data = (object[])photonEvent.CustomData;
        string enemyGuid = (string)data[0];

        if (string.IsNullOrEmpty(enemyGuid))
        {
            if (p2c.logVerbose)
                Debug.LogWarning("Enemy GUID is empty");
            return;
        }

        int roomNumber = (int)data[1];
        Room room = ZoneManager.Instance.GetRoomByNumber(roomNumber);
        if (room == null)
        {
            if (p2c.logVerbose)
                Debug.LogWarning("Room number " + roomNumber + " is not found");
            return;
        }

        room.RequestEnemyState(enemyGuid);
    }

    public void OnVolunteerForEnemyOwner(EventData photonEvent)
    {
        object[] data = (object[])photonEvent.CustomData;
        string enemyGuid = (string)data[0];

        if (string.IsNullOrEmpty(enemyGuid))
        {
            if (p2c.logVerbose)
                Debug.LogWarning("Enemy GUID is empty");
            return;
        }

        int roomNumber = (int)data[1];
        int playerId = (int)data[2];

        if (p2c.logVerbose)
        {
            DebugHelper.Orange("PUN2 Received request for enemy ownership. EnemyGuid: " + enemyGuid + ", roomNumber: " + roomNumber + ", playerId: " + playerId);
        }
        // A volunteer event after the window closes is dropped rather than starting a new round. A
        // new round starts only once the entry is removed.
        if (enemyOwnerVolunteers.ContainsKey(enemyGuid))
        {
            EnemyOwnerVolunteers eo = enemyOwnerVolunteers[enemyGuid];
            if (!eo.IsCollectTimeOver)
            {
                //For some reason there are scenarios where this is 0. Haven't found the cause, but
                //preventing it here to avoid enemyOwnerVolunteers.Count == 0 in GetRandomVolunteer
                if (playerId != 0)
                    eo.AddVolunteer(playerId);
            }
        }
        else
        {
            // The first event for a guid opens the window and fixes the room number used when the
            // owner is announced.
            EnemyOwnerVolunteers eo = new EnemyOwnerVolunteers(enemyGuid, roomNumber);
            //For some reason there are scenarios where this is 0. Haven't found the cause, but
            //preventing it here to avoid enemyOwnerVolunteers.Count == 0 in GetRandomVolunteer
            if (playerId != 0)
                eo.AddVolunteer(playerId);
            // Stored even when playerId was 0, so the master still times this enemy and restarts
            // the window if no valid volunteer joined.
            enemyOwnerVolunteers[enemyGuid] = eo;
        }
    }

    public void OnSetClientAsEnemyOwner(EventData photonEvent)
    {
        object[] data = (object[])photonEvent.CustomData;

        int playerId = (int)data[0];

        if (playerId == 0)
        {
            if (p2c.logVerbose)
                Debug.LogError("Player ID is 0");
            return;
        }

        string enemyGuid = (string)data[1];

        if (string.IsNullOrEmpty(enemyGuid))
        {
            if (p2c.logVerbose)
                Debug.LogError("Enemy GUID is empty");
            return;
        }

        int roomNumber = (int)data[2];

        Room room = ZoneManager.Instance.GetRoomByNumber(roomNumber);
        // Returning here leaves any volunteer entry for this enemy in place.
        if (room == null)
        {
            if (p2c.logVerbose)
                Debug.LogWarning("Room number " + roomNumber + " is not found");
            return;
        }

        // Only the chosen actor takes ownership. Every other receiver is told it does not own the
        // enemy.
        if (PhotonNetwork.LocalPlayer.ActorNumber == playerId)
        {
            if (p2c.logVerbose)
            {
                DebugHelper.Orange("PUN2 recieved order to set enemy ownership. Setting enemy as owner. EnemyGuid: " + enemyGuid + ", roomNumber: " + roomNumber + ", playerId: " + playerId);
            }
            room.SetEnemyOwnerStatus(enemyGuid);
        }
        else
        {
            if (p2c.logVerbose)
            {
                DebugHelper.Orange("PUN2 recieved order to set enemy ownership. Setting enemy as owned. EnemyGuid: " + enemyGuid + ", roomNumber: " + roomNumber + ", playerId: " + playerId);
            }
            room.SetEnemyOwnedStatus(enemyGuid);
        }

        // Removing the entry ends the master's selection for this enemy. A later volunteer event
        // starts a fresh window.
        if (enemyOwnerVolunteers.ContainsKey(enemyGuid))
        {
            enemyOwnerVolunteers.Remove(enemyGuid);
        }
    }

    public void OnConfirmEnemyOwnership(EventData photonEvent)
    {
        object[] data = (object[])photonEvent.CustomData;

        int playerId = (int)data[0];

        if (playerId == 0)
        {
            if (p2c.logVerbose)
                Debug.LogError("Player ID is 0");
            return;
        }

        string enemyGuid = (string)data[1];

        if (string.IsNullOrEmpty(enemyGuid))
        {
            if (p2c.logVerbose)
                Debug.LogError("Enemy GUID is empty");
            return;
        }

        int roomNumber = (int)data[2];

        Room room = ZoneManager.Instance.GetRoomByNumber(roomNumber);
        if (room == null)
        {
            if (p2c.logVerbose)
                Debug.LogWarning("Room number " + roomNumber + " is not found");
            return;
        }

        // The named owner skips this step, and only the other clients confirm their owned status.
        if (PhotonNetwork.LocalPlayer.ActorNumber != playerId)
        {
            if (p2c.logVerbose)
            {
                DebugHelper.Orange("PUN2 recieved enemy ownership confirmation. EnemyGuid: " + enemyGuid + ", roomNumber: " + roomNumber + ", playerId: " + playerId);
            }
            room.ConfirmEnemyOwnedStatus(enemyGuid);
        }

        if (enemyOwnerVolunteers.ContainsKey(enemyGuid))
        {
            enemyOwnerVolunteers.Remove(enemyGuid);
        }
    }

    public void OnResurrectEnemies(EventData photonEvent)
    {
        object[] data = (object[])photonEvent.CustomData;

        int roomNumber = (int)data[0];
        Room room = ZoneManager.Instance.GetRoomByNumber(roomNumber);
        if (room == null)
        {
            if (p2c.logVerbose)
                Debug.LogWarning("Room number " + roomNumber + " is not found");
            return;
        }

        DebugHelper.Orange("PUN2 recieved resurrect enemies request (debug). RoomNumber: " + roomNumber);

        room.ResurrectAllEnemies();
    }

    public void OnReceiveEnemyDestination(EventData photonEvent)
    {
        object[] data = (object[])photonEvent.CustomData;
        string enemyGuid = (string)data[0];

        if (string.IsNullOrEmpty(enemyGuid))
        {
            if (p2c.logVerbose)
                Debug.LogError("Enemy GUID is empty");
            return;
        }

        int roomNumber = (int)data[1];
        Room room = ZoneManager.Instance.GetRoomByNumber(roomNumber);
        if (room == null)
        {
            if (p2c.logVerbose)
                Debug.LogWarning("Room number " + roomNumber + " is not found");
            return;
        }

        Vector3 targetPosition = (Vector3)data[2];
        double timeStamp = (double)data[3];

        // A zero timestamp is treated as missing, and the destination is discarded.
        if (timeStamp == 0)
        {
            if (p2c.logVerbose)
                Debug.LogWarning("Timestamp is zero");
            return;
        }

        room.SendEnemyDest(enemyGuid, targetPosition, timeStamp);
    }

    public void OnKillEnemy(EventData photonEvent)
    {
        object[] data = (object[])photonEvent.CustomData;

        string enemyGuid = (string)data[0];
        if (string.IsNullOrEmpty(enemyGuid))
        {
            if (p2c.logVerbose)
                Debug.LogError("Enemy GUID is empty");
            return;
        }

        int roomNumber = (int)data[1];
        Room room = ZoneManager.Instance.GetRoomByNumber(roomNumber);
        if (room == null)
        {
            if (p2c.logVerbose)
                Debug.LogWarning("Room number " + roomNumber + " is not found");
            return;
        }

        room.NetKillEnemy(enemyGuid);
    }
}
