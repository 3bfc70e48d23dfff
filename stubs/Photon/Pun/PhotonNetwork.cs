// Stand-in for PUN2's PhotonNetwork (Photon.Pun) together with the Photon game server, for ONE LOCAL PEER that calls no
// address: connecting, the lobby, creating / joining / leaving rooms all succeed (or fail as the server would: a taken
// name, a missing, closed or full room) and answer through the callbacks a round trip later (two frames), via
// EngineLoop.BeforeUpdate, moving NetworkClientState along the way. The "server" keeps the rooms this peer created (a
// room closes when its last player leaves, after its EmptyRoomTtl); the lobby's room list shows them.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
	public static partial class PhotonNetwork
	{
		public const string PunVersion = "2.41";

		public static readonly LoadBalancingClient NetworkingClient = new LoadBalancingClient();
		public static readonly Player LocalPlayer = new Player(true, Guid.NewGuid().ToString());

		public static string GameVersion { get; set; }
		// While false, nothing that arrives from the server is dispatched (callbacks, events): it waits in the queue.
		public static bool IsMessageQueueRunning { get; set; } = true;

		public static ClientState NetworkClientState { get; private set; } = ClientState.PeerCreated;
		public static Room CurrentRoom { get; private set; }
		public static TypedLobby CurrentLobby { get; private set; }

		// The game server's rooms (by name).
		private static readonly Dictionary<string, Room> serverRooms = new Dictionary<string, Room>();

		public static string NickName
		{
			get => LocalPlayer.NickName;
			set => LocalPlayer.NickName = value ?? "";
		}

		public static bool IsConnected => NetworkClientState switch
		{
			ClientState.PeerCreated or ClientState.Disconnected or ClientState.ConnectingToMasterServer => false,
			_ => true
		};

		public static bool IsConnectedAndReady => IsConnected && NetworkClientState switch
		{
			ClientState.ConnectedToMasterServer or ClientState.JoinedLobby or ClientState.Joined => true,
			_ => false
		};

		public static bool InLobby => NetworkClientState == ClientState.JoinedLobby;
		public static bool InRoom => CurrentRoom != null && NetworkClientState == ClientState.Joined;
		public static bool IsMasterClient => CurrentRoom != null && CurrentRoom.MasterClientId == LocalPlayer.ActorNumber;
		public static Player MasterClient => CurrentRoom != null && CurrentRoom.Players.TryGetValue(CurrentRoom.MasterClientId, out var p) ? p : null;
		public static Player[] PlayerList => CurrentRoom == null ? new Player[0] : SortedPlayers();

		private static Player[] SortedPlayers()
		{
			var list = new List<Player>(CurrentRoom.Players.Values);
			list.Sort((a, b) => a.ActorNumber.CompareTo(b.ActorNumber));
			return list.ToArray();
		}

		public static bool ConnectUsingSettings()
		{
			if (NetworkClientState != ClientState.PeerCreated && NetworkClientState != ClientState.Disconnected)
			{
				Debug.LogWarning("PhotonNetwork.ConnectUsingSettings() failed: can only connect while disconnected. Current state: " + NetworkClientState);
				return false;
			}
			NetworkClientState = ClientState.ConnectingToMasterServer;
			Later(() =>
			{
				NetworkClientState = ClientState.ConnectedToMasterServer;
				Each<IConnectionCallbacks>(c => c.OnConnected());
				Each<IConnectionCallbacks>(c => c.OnConnectedToMaster());
			});
			return true;
		}

		public static void Disconnect()
		{
			if (!IsConnected && NetworkClientState != ClientState.ConnectingToMasterServer) return;
			connectionEpoch++;
			NetworkClientState = ClientState.Disconnecting;
			Later(() => LoseConnection(DisconnectCause.DisconnectByClientLogic));
		}

		// Stand-in-only (tests): the connection to the server drops with the given cause; the next frame the client is
		// out of its room and lobby, Disconnected, and OnDisconnected(cause) is called.
		public static void SimulateDisconnect(DisconnectCause cause)
		{
			if (!IsConnected && NetworkClientState != ClientState.ConnectingToMasterServer) return;
			connectionEpoch++;
			Later(() => LoseConnection(cause));
		}

		private static void LoseConnection(DisconnectCause cause)
		{
			ExitCurrentRoom();
			CurrentLobby = null;
			NetworkClientState = ClientState.Disconnected;
			Each<IConnectionCallbacks>(c => c.OnDisconnected(cause));
		}

		public static bool JoinLobby(TypedLobby typedLobby = null)
		{
			if (NetworkClientState != ClientState.ConnectedToMasterServer && NetworkClientState != ClientState.JoinedLobby)
			{
				Debug.LogError("PhotonNetwork.JoinLobby() failed: the client must be connected to the master server. Current state: " + NetworkClientState);
				return false;
			}
			var lobby = typedLobby ?? TypedLobby.Default;
			NetworkClientState = ClientState.JoiningLobby;
			Later(() =>
			{
				CurrentLobby = lobby;
				NetworkClientState = ClientState.JoinedLobby;
				Each<ILobbyCallbacks>(c => c.OnJoinedLobby());
			});
			// the room list is an event of its own that follows the answer (Photon's GameList)
			Later(() =>
			{
				if (!InLobby) return;
				var list = new List<RoomInfo>();
				foreach (var room in serverRooms.Values)
					if (room.IsVisible && room.lobby.SameAs(lobby)) list.Add(new RoomInfo(room, false));
				Each<ILobbyCallbacks>(c => c.OnRoomListUpdate(list));
			});
			return true;
		}

		private static bool CanMatchmake(string operation)
		{
			if (NetworkClientState == ClientState.ConnectedToMasterServer || NetworkClientState == ClientState.JoinedLobby)
				return true;
			Debug.LogError("PhotonNetwork." + operation + "() failed: the client is not on the master server, ready for matchmaking. Current state: " + NetworkClientState);
			return false;
		}

		/// <summary>
		/// expectedUsers is ignored here, as it is in JoinRoom, JoinOrCreateRoom and
		/// JoinRandomOrCreateRoom. In PUN2 the server reserves slots in the room for those user
		/// ids.
		/// </summary>
		public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null, string[] expectedUsers = null)
		{
			if (!CanMatchmake("CreateRoom")) return false;
			var previous = NetworkClientState;
			var lobby = typedLobby ?? CurrentLobby;
			NetworkClientState = ClientState.Joining;
			Later(() => CreateOnServer(roomName, roomOptions, lobby, previous));
			return true;
		}

		public static bool JoinRoom(string roomName, string[] expectedUsers = null)
		{
			if (string.IsNullOrEmpty(roomName))
			{
				Debug.LogError("PhotonNetwork.JoinRoom() failed: a room name is required.");
				return false;
			}
			if (!CanMatchmake("JoinRoom")) return false;
			var previous = NetworkClientState;
			NetworkClientState = ClientState.Joining;
			Later(() =>
			{
				serverRooms.TryGetValue(roomName, out var room);
				EnterOrFail(room, previous);
			});
			return true;
		}

		public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties = null, byte expectedMaxPlayers = 0)
		{
			if (!CanMatchmake("JoinRandomRoom")) return false;
			var previous = NetworkClientState;
			var lobby = CurrentLobby;
			NetworkClientState = ClientState.Joining;
			Later(() =>
			{
				var room = FindRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers, lobby);
				if (room == null)
				{
					NetworkClientState = previous;
					Each<IMatchmakingCallbacks>(c => c.OnJoinRandomFailed(32760, "No match found"));
					return;
				}
				Enter(room, false);
			});
			return true;
		}

		public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null)
		{
			if (string.IsNullOrEmpty(roomName))
			{
				Debug.LogError("PhotonNetwork.JoinOrCreateRoom() failed: a room name is required.");
				return false;
			}
			if (!CanMatchmake("JoinOrCreateRoom")) return false;
			var previous = NetworkClientState;
			var lobby = typedLobby ?? CurrentLobby;
			NetworkClientState = ClientState.Joining;
			Later(() =>
			{
				if (!serverRooms.TryGetValue(roomName, out var room))
				{
					CreateOnServer(roomName, roomOptions, lobby, previous);
					return;
				}
				EnterOrFail(room, previous);
			});
			return true;
		}

		/// <summary>
		/// matchingType and sqlLobbyFilter are ignored: the first visible, joinable room of the
		/// lobby that matches the properties and max players is taken. PUN2's server instead picks
		/// a room by the matchmaking mode and applies the SQL filter in SQL lobbies.
		/// </summary>
		public static bool JoinRandomOrCreateRoom(Hashtable expectedCustomRoomProperties = null, byte expectedMaxPlayers = 0,
			MatchmakingMode matchingType = MatchmakingMode.FillRoom, TypedLobby typedLobby = null, string sqlLobbyFilter = null,
			string roomName = null, RoomOptions roomOptions = null, string[] expectedUsers = null)
		{
			if (!CanMatchmake("JoinRandomOrCreateRoom")) return false;
			var previous = NetworkClientState;
			var lobby = typedLobby ?? CurrentLobby;
			NetworkClientState = ClientState.Joining;
			Later(() =>
			{
				var room = FindRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers, lobby);
				if (room != null) Enter(room, false);
				else CreateOnServer(roomName, roomOptions, lobby, previous);
			});
			return true;
		}

		/// <summary>
		/// becomeInactive is ignored: the local player always leaves the room's player list. PUN2
		/// can instead keep the player in the room as inactive for the room's PlayerTtl, so that it
		/// may rejoin.
		/// </summary>
		public static bool LeaveRoom(bool becomeInactive = true)
		{
			if (CurrentRoom == null)
			{
				Debug.LogWarning("PhotonNetwork.LeaveRoom() failed: the client is not in a room.");
				return false;
			}
			var room = CurrentRoom;
			NetworkClientState = ClientState.Leaving;
			Later(() =>
			{
				if (CurrentRoom != room) return;
				ExitCurrentRoom();
				NetworkClientState = ClientState.ConnectedToMasterServer;
				Each<IMatchmakingCallbacks>(c => c.OnLeftRoom());
				Each<IConnectionCallbacks>(c => c.OnConnectedToMaster());
			});
			return true;
		}

		private static void CreateOnServer(string roomName, RoomOptions options, TypedLobby lobby, ClientState previous)
		{
			roomName ??= Guid.NewGuid().ToString();
			if (serverRooms.ContainsKey(roomName))
			{
				NetworkClientState = previous;
				Each<IMatchmakingCallbacks>(c => c.OnCreateRoomFailed(32766, "A game with the specified id already exist."));
				return;
			}
			var room = new Room(roomName, options, lobby);
			serverRooms[roomName] = room;
			Enter(room, true);
		}

		// the server's answer to a join: in the room, or back to the previous state with the reason
		private static void EnterOrFail(Room room, ClientState previous)
		{
			if (CanJoin(room, out short code, out string message))
			{
				Enter(room, false);
				return;
			}
			NetworkClientState = previous;
			Each<IMatchmakingCallbacks>(c => c.OnJoinRoomFailed(code, message));
		}

		private static bool CanJoin(Room room, out short code, out string message)
		{
			code = 0;
			message = null;
			if (room == null) { code = 32758; message = "Game does not exist"; }
			else if (!room.IsOpen) { code = 32764; message = "Game closed"; }
			else if (room.MaxPlayers > 0 && room.PlayerCount >= room.MaxPlayers) { code = 32765; message = "Game full"; }
			return code == 0;
		}

		private static Room FindRandomRoom(Hashtable expected, byte expectedMaxPlayers, TypedLobby lobby)
		{
			foreach (var room in serverRooms.Values)
			{
				if (!room.IsVisible || !room.lobby.SameAs(lobby) || !CanJoin(room, out _, out _)) continue;
				if (expectedMaxPlayers > 0 && room.MaxPlayers != expectedMaxPlayers) continue;
				bool match = true;
				if (expected != null)
					foreach (var kv in expected)
						if (!Equals(room.CustomProperties[kv.Key], kv.Value)) { match = false; break; }
				if (match) return room;
			}
			return null;
		}

		private static void Enter(Room room, bool created)
		{
			room.emptySince = -1;
			LocalPlayer.ActorNumber = ++room.lastActorNumber;
			room.Players[LocalPlayer.ActorNumber] = LocalPlayer;
			if (!room.Players.ContainsKey(room.MasterClientId)) room.MasterClientId = LocalPlayer.ActorNumber;
			CurrentRoom = room;
			NetworkClientState = ClientState.Joined;
			if (created) Each<IMatchmakingCallbacks>(c => c.OnCreatedRoom());
			Each<IMatchmakingCallbacks>(c => c.OnJoinedRoom());
		}

		private static void ExitCurrentRoom()
		{
			var room = CurrentRoom;
			if (room == null) return;
			room.Players.Remove(LocalPlayer.ActorNumber);
			LocalPlayer.ActorNumber = -1;
			CurrentRoom = null;
			if (room.PlayerCount > 0) return;
			if (room.emptyRoomTtl <= 0) serverRooms.Remove(room.Name);
			else room.emptySince = Time;
		}

		// An empty room closes once its EmptyRoomTtl has passed; a client in its lobby hears of it.
		private static void CloseExpiredRooms()
		{
			List<Room> closed = null;
			foreach (var room in serverRooms.Values)
				if (room.emptySince >= 0 && (Time - room.emptySince) * 1000 >= room.emptyRoomTtl)
					(closed ??= new List<Room>()).Add(room);
			if (closed == null) return;
			var removed = new List<RoomInfo>();
			foreach (var room in closed)
			{
				serverRooms.Remove(room.Name);
				if (InLobby && room.IsVisible && room.lobby.SameAs(CurrentLobby)) removed.Add(new RoomInfo(room, true));
			}
			if (removed.Count > 0) Each<ILobbyCallbacks>(c => c.OnRoomListUpdate(removed));
		}
	}
}
