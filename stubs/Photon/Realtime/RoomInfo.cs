// Stand-in for Photon.Realtime.RoomInfo and Room: a room as listed in a lobby (a snapshot) and the room the client is
// in (its players, settings and custom properties).
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
	public class RoomInfo
	{
		public string Name { get; protected set; }
		public bool RemovedFromList { get; internal set; }
		public Hashtable CustomProperties { get; protected set; } = new Hashtable();
		protected int playerCount;
		protected byte maxPlayers;
		protected bool isOpen = true;
		protected bool isVisible = true;

		public virtual int PlayerCount => playerCount;
		public byte MaxPlayers => maxPlayers;
		public bool IsOpen => isOpen;
		public bool IsVisible => isVisible;

		protected RoomInfo() { }

		internal RoomInfo(Room room, bool removed)
		{
			Name = room.Name;
			RemovedFromList = removed;
			playerCount = room.PlayerCount;
			maxPlayers = room.MaxPlayers;
			isOpen = room.IsOpen;
			isVisible = room.IsVisible;
			foreach (var key in room.PropertiesListedInLobby ?? new string[0])
				if (room.CustomProperties.ContainsKey(key)) CustomProperties[key] = room.CustomProperties[key];
		}

		public override string ToString() => $"Room: '{Name}' {(IsVisible ? "visible" : "hidden")},{(IsOpen ? "open" : "closed")} {MaxPlayers} players: {PlayerCount}";
	}

	public class Room : RoomInfo
	{
		public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
		public int MasterClientId { get; internal set; }
		public string[] PropertiesListedInLobby { get; private set; }
		internal readonly TypedLobby lobby;
		internal readonly int emptyRoomTtl;
		internal int lastActorNumber;
		internal double emptySince = -1;

		internal Room(string name, RoomOptions options, TypedLobby lobby)
		{
			options ??= new RoomOptions();
			Name = name;
			maxPlayers = options.MaxPlayers;
			isOpen = options.IsOpen;
			isVisible = options.IsVisible;
			emptyRoomTtl = options.EmptyRoomTtl;
			PropertiesListedInLobby = options.CustomRoomPropertiesForLobby;
			if (options.CustomRoomProperties != null) PhotonNetwork.Merge(CustomProperties, options.CustomRoomProperties);
			this.lobby = lobby ?? TypedLobby.Default;
		}

		public override int PlayerCount => Players.Count;

		/// <summary>
		/// Setting MaxPlayers, IsOpen or IsVisible in this stub only changes the local field and
		/// queues no update, unlike Photon's Room, which sends the change to the server.
		/// </summary>
		public new byte MaxPlayers
		{
			get => maxPlayers;
			set => maxPlayers = value;
		}

		public new bool IsOpen
		{
			get => isOpen;
			set => isOpen = value;
		}

		public new bool IsVisible
		{
			get => isVisible;
			set => isVisible = value;
		}

		public bool SetCustomProperties(Hashtable propertiesToSet)
		{
			if (propertiesToSet == null || PhotonNetwork.CurrentRoom != this) return false;
			var changed = PhotonNetwork.Merge(CustomProperties, propertiesToSet);
			PhotonNetwork.QueueRoomPropertiesUpdate(changed);
			return true;
		}
	}
}
