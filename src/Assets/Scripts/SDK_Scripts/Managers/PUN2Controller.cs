/*
 * Runs the Photon PUN 2 multiplayer connection as a singleton that survives scene loads. Public
 * entry points record the request in a GameConnectionProps and switch to one of a set of
 * connection-state objects, and the active state receives every Photon callback this component
 * forwards. Only one state is active at a time: SetConnectionState finishes the old one before
 * starting the new one, and Update ticks the current one each frame. Custom Photon events are
 * routed by code to the enemy and player event components or to the zone manager. Leaving a game
 * is chained through onLeaveGame, whose handlers remove themselves, so the follow-up step (menu,
 * pause or rejoin) runs once after the leave.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using ZoneGeneration;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using DisconnectCause = Photon.Realtime.DisconnectCause;
using EventData = ExitGames.Client.Photon.EventData;
using Player = Photon.Realtime.Player;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

/// <summary>
/// Derives from MonoBehaviourPunCallbacks, so Photon delivers its connection and room callbacks to
/// the overrides in the Callbacks region.
/// </summary>
public class PUN2Controller : MonoBehaviourPunCallbacks
{
	[Space]
	[Tooltip("Уровень логирования")]
	public LogLevel logLevel = LogLevel.Normal;

	[Tooltip("Тестовая зона мультиплеера")]
	public ZoneConfigResource testMultiplayerZone;

	[Header("Debug")]
	[Tooltip("Отладка сетевой игры")]
	public bool testMultiplayer;
	[Tooltip("К сетевой игре могут присоединяться только клиенты из-под Unity Editor (нужно для отладки)")]
	public bool mpmNeedsEditor;
	[Tooltip("Игроки бессмертны в режиме тестирования (отключается F11)")]
	public bool mpmInvulnerability;
	[Tooltip("Seed для генератора случайных чисел (используется только в режиме мультиплеерной игры)")]
	public int seed;
	[Tooltip("Использовать указанный seed")]
	public bool useSeed;

	[Header("Debug State")]
	public bool _isMasterClient;
	public bool _saveIsMultiplayer;
	public string _controllerState;
	public string _connectionState;

	/// <summary>
	/// Set by the first Awake, and any later copy destroys itself, so every static access goes to
	/// that first object.
	/// </summary>
	private static PUN2Controller instance;

	public const byte MaxPlayersInZone = 20;

	/// <summary>
	/// Keyed by room name, so MultiplayerGameList comes out sorted by name and a repeated name
	/// overwrites its earlier entry.
	/// </summary>
	private readonly SortedDictionary<string, RoomInfo> cachedRoomList = new SortedDictionary<string, RoomInfo>();

	public static PUN2EnemyEvents enemyEvents { get; private set; }
	public static PUN2PlayerEvents playerEvents { get; private set; }

	/// <summary>
	/// Read from the room's "Seed" custom property when a room is joined; it stays at its previous
	/// value if that property is missing.
	/// </summary>
	public int multiplayerSeed { get; private set; }

	/// <summary>
	/// Gates CanSendEvent and is switched together with PhotonNetwork.IsMessageQueueRunning.
	/// </summary>
	public bool eventsOn;

	/// <summary>
	/// Captured on each successful join and reused as zoneIdx when rejoining after a win.
	/// </summary>
	private int lastGameZoneIndex;

	/// <summary>
	/// Read by LoadMultiplayerStartScreen; LoadConnectionErrorScreen stores its argument here only
	/// on the path that loads the main menu scene.
	/// </summary>
	private UIMultiplayerStartScreenArgs.ScreenMode multiplayerStartScreenMode =
		UIMultiplayerStartScreenArgs.ScreenMode.ShowConnectionError;

	/// <summary>
	/// Coarse mode (idle, menu, game), kept apart from the finer connectionState that handles
	/// Photon callbacks.
	/// </summary>
	public ControllerState controllerState { get; private set; }

	/// <summary>
	/// Each state is a single shared instance built in InitConnectionStates during Start, so
	/// SetConnectionState can tell states apart by reference; all are null before Start.
	/// </summary>
	public PUN2ConnectionState csDisconnected { get; private set; }
	public PUN2ConnectionState csConnectingToServer { get; private set; }
	public PUN2ConnectionState csWaitBeforeJoinLobby { get; private set; }
	public PUN2ConnectionState csJoiningLobby { get; private set; }
	public PUN2ConnectionState csInLobby { get; private set; }
	public PUN2ConnectionState csWaitBeforeReconnect { get; private set; }
	public PUN2ConnectionState csWaitBeforeRejoinLobby { get; private set; }
	public PUN2ConnectionState csJoinGame { get; private set; }
	public PUN2ConnectionState csJoinRandomGame { get; private set; }
	public PUN2ConnectionState csCreateGame { get; private set; }
	public PUN2ConnectionState csJoinRandomOrCreateGame { get; private set; }
	public PUN2ConnectionState csJoinByNameOrCreateGame { get; private set; }
	public PUN2ConnectionState csInGame { get; private set; }
	public PUN2ConnectionState csLeavingGame { get; private set; }

	/// <summary>
	/// Holds the latest join or create request; its callback receives the outcome from
	/// OnJoinedGameActions or LoadConnectionErrorScreen.
	/// </summary>
	public GameConnectionProps gameConnectionProps { get; private set; }

	/// <summary>
	/// Index is room number minus one; sized lazily from the current zone's room list by
	/// VisitedRooms.
	/// </summary>
	private bool[] _visitedRooms;
	/// <summary>
	/// True if the visited rooms list must be rebuilt
	/// </summary>
	private bool isVisitedRoomsListInvalid;

	public static PUN2Controller Instance => instance;

	private void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			instance = this;

			// Both event components must sit on the same GameObject as this controller, or these
			// statics end up null.
			enemyEvents = GetComponent<PUN2EnemyEvents>();
			playerEvents = GetComponent<PUN2PlayerEvents>();

			DontDestroyOnLoad(this);
		}
	}

	private void Start()
	{
		DebugHelper.Orange($"PUN2: Initializing controller. PUN2 version: {PhotonNetwork.PunVersion}");
		// States are built here instead of in Awake, and csDisconnected becomes the first active
		// state.
		InitConnectionStates();
		SetConnectionState(csDisconnected);
	}

	public override void OnEnable()
	{
		base.OnEnable();
		// Hooks the raw event stream so custom event codes reach OnCustomPUN2Event; OnDisable
		// removes the same handler so re-enabling never adds a second subscription.
		PhotonNetwork.NetworkingClient.EventReceived += OnCustomPUN2Event;
	}

	public override void OnDisable()
	{
		base.OnDisable();
		PhotonNetwork.NetworkingClient.EventReceived -= OnCustomPUN2Event;
	}

	/// <summary>
	/// Null until Start; every callback override dereferences it.
	/// </summary>
	private PUN2ConnectionState connectionState;

	private void Update()
	{
		connectionState?.Update();
	}

	private void TestInGameDisconnection()
	{
		if (PhotonNetwork.IsConnected)
		{
			PhotonNetwork.Disconnect();
		}
	}

	public void SetIdleState()
	{
		// The early return skips the state switch and the profile change when already idle.
		if (controllerState == ControllerState.Idle)
		{
			return;
		}
		controllerState = ControllerState.Idle;
		SetConnectionState(csDisconnected);
		PlayerProfileController.SwitchMode(PlayerProfileController.ProfileMode.SinglePlayer);
	}

	public void SetInMenuState()
	{
		if (controllerState == ControllerState.InMenu)
		{
			return;
		}
		// Entering the menu starts a server connection and moves to the multiplayer profile.
		controllerState = ControllerState.InMenu;
		SetConnectionState(csConnectingToServer);
		PlayerProfileController.SwitchMode(PlayerProfileController.ProfileMode.Multiplayer);
	}

	public void JoinGameByName(Action<bool> callback)
	{
		// Rejects the request while still in a room; the callback is not invoked on this return.
		if (PhotonNetwork.InRoom)
		{
			Debug.LogError("PUN2: Attempt to join game while not disconnected from the previous one. Use ReconnectToPreviousGame or disconnect first using csLeavingGame connection state");
			return;
		}

		DebugHelper.Orange("PUN2: Attempting to join game by name");

		string gameName = PlayerProfileController.Profile?.gameName;
		if (String.IsNullOrEmpty(gameName))
		{
			Debug.LogError("PUN2: Joining game by name, but game name is not defined");
			LoadConnectionErrorScreen();
			return;
		}

		// FixPlayerName also sets PhotonNetwork.NickName, so the name is in place before the join
		// state starts.
		var playerName = FixPlayerName();
		FixCharacterType();

		gameConnectionProps = new GameConnectionProps
		{
			connectionMode = GameConnectionProps.GameConnectionMode.JoinByName,
			gameName = gameName,
			playerName = playerName,
			callback = callback
		};

		controllerState = ControllerState.InGame;
		// Makes the next VisitedRooms read build a fresh array sized to the joined zone.
		isVisitedRoomsListInvalid = true;
		SetConnectionState(csJoinGame);
	}

	public void JoinRandomGame(Action<bool> callback)
	{
		if (PhotonNetwork.InRoom)
		{
			Debug.LogError("PUN2: Attempt to join game while not disconnected from the previous one. Use ReconnectToPreviousGame or disconnect first using csLeavingGame connection state");
			return;
		}

		DebugHelper.Orange("PUN2: Attempting to join random game");
		var playerName = FixPlayerName();
		FixCharacterType();

		gameConnectionProps = new GameConnectionProps
		{
			connectionMode = GameConnectionProps.GameConnectionMode.JoinRandom,
			playerName = playerName,
			callback = callback
		};

		controllerState = ControllerState.InGame;
		isVisitedRoomsListInvalid = true;
		SetConnectionState(csJoinRandomGame);
	}

	public void CreateAndJoinGame(Action<bool> callback)
	{
		if (PhotonNetwork.InRoom)
		{
			Debug.LogError("PUN2: Attempt to create game while not disconnected from the previous one. Use ReconnectToPreviousGame or disconnect first using csLeavingGame connection state");
			return;
		}

		// FixGameName picks a name not in the cached lobby list and stores it in the profile.
		string gameName = FixGameName();
		var zone = PlayerProfileController.Profile?.mission?.zoneList?.CurrentZone;
		var zoneIdx = MultiplayerZoneList.Instance.GetIndex(zone);

		// A negative index means the profile's current zone is not in MultiplayerZoneList, so no
		// room can be created for it.
		if (zoneIdx < 0)
		{
			Debug.LogError($"PUN2: Incorrect zone index. Impossible to create game");
			LoadConnectionErrorScreen();
			return;
		}

		var playerName = FixPlayerName();
		FixCharacterType();

		gameConnectionProps = new GameConnectionProps
		{
			connectionMode = GameConnectionProps.GameConnectionMode.Create,
			gameName = gameName,
			zoneIdx = zoneIdx,
			playerName = playerName,
			callback = callback
		};

		controllerState = ControllerState.InGame;
		isVisitedRoomsListInvalid = true;
		SetConnectionState(csCreateGame);
	}

	public void JoinOrCreateGame(Action<bool> callback)
	{
		if (PhotonNetwork.InRoom)
		{
			Debug.LogError("PUN2: Attempt to join or create game while not disconnected from the previous one. Use ReconnectToPreviousGame or disconnect first using csLeavingGame connection state");
			return;
		}

		// Only the mode and callback are set here; no player name or character is fixed on this
		// path.
		gameConnectionProps = new GameConnectionProps
		{
			connectionMode = GameConnectionProps.GameConnectionMode.JoinRandomOrCreate,
			callback = callback
		};

		controllerState = ControllerState.InGame;
		isVisitedRoomsListInvalid = true;
		SetConnectionState(csJoinRandomOrCreateGame);
	}

	public void ReconnectToPreviousGame(Action<bool> callback)
	{
		// Assigned with = inside the class, which replaces any earlier subscriber with this
		// callback.
		onReconnectGameComplete = callback;

		if (String.IsNullOrEmpty(PlayerProfileController.Profile.gameName))
		{
			Debug.LogError("Reconnect to multiplayer game is impossible: game name is not saved in profile");
			LoadConnectionErrorScreen(UIMultiplayerStartScreenArgs.ScreenMode.ShowReconnectError);
		}
		else
		{
			// Keeps the visited flags across the rejoin; OnLeaveGameCallbackForReconnect resets
			// this flag to false again after JoinGameByName sets it to true.
			isVisitedRoomsListInvalid = false;
			if (PhotonNetwork.InRoom)
			{
				// With fewer than two players in the room, success is reported at once without
				// leaving or rejoining.
				if (PhotonNetwork.CurrentRoom.PlayerCount < 2)
				{
					callback(true);
				}
				else
				{
					// Removing before adding keeps at most one subscription when this method runs
					// repeatedly.
					onLeaveGame -= OnLeaveGameCallbackForReconnect;
					onLeaveGame += OnLeaveGameCallbackForReconnect;
					SetConnectionState(csLeavingGame);
				}
			}
			else
			{
				OnLeaveGameCallbackForReconnect();
			}
		}
	}

	public void ReconnectAfterWin(Action<bool> callback)
	{
		onReconnectGameComplete = callback;

		if (String.IsNullOrEmpty(PlayerProfileController.Profile.gameName))
		{
			Debug.LogError("Reconnect to multiplayer game is impossible: game name is not saved in profile");
			LoadConnectionErrorScreen(UIMultiplayerStartScreenArgs.ScreenMode.ShowReconnectError);
		}
		else
		{
			// Unlike ReconnectToPreviousGame, the visited flags are dropped and the room is always
			// left before rejoining.
			isVisitedRoomsListInvalid = true;
			if (PhotonNetwork.InRoom)
			{
				onLeaveGame -= OnLeaveGameCallbackForReconnectAfterWin;
				onLeaveGame += OnLeaveGameCallbackForReconnectAfterWin;
				SetConnectionState(csLeavingGame);
			}
			else
			{
				OnLeaveGameCallbackForReconnectAfterWin();
			}
		}
	}

	public void LeaveGameToMenu()
	{
		onLeaveGame -= LeaveGameToMenuCallback;
		onLeaveGame += LeaveGameToMenuCallback;
		SetConnectionState(csLeavingGame);
	}

	public void SetConnectionState(PUN2ConnectionState newConnectionState)
	{
		// Reference comparison: asking for the active state again does not rerun its Start.
		if (connectionState == newConnectionState)
		{
			return;
		}
		// The old state finishes before the new one starts, so the two never overlap.
		connectionState?.Finish();
		connectionState = newConnectionState;
		connectionState.Start();
	}

	/// <summary>
	/// A new array on each read, ordered by room name.
	/// </summary>
	public RoomInfo[] MultiplayerGameList => cachedRoomList.Values.ToArray();

	public void DisableCustomPUN2Events()
	{
		// With the message queue stopped, PUN keeps incoming messages queued instead of
		// dispatching them; eventsOn=false also makes CanSendEvent refuse outgoing custom events.
		PhotonNetwork.IsMessageQueueRunning = false;
		eventsOn = false;
		DebugHelper.Orange("PUN2: Custom PUN2 messages disabled");
	}

	public void EnableCustomPun2Events()
	{
		PhotonNetwork.IsMessageQueueRunning = true;
		eventsOn = true;
		DebugHelper.Orange("PUN2: Custom PUN messages enabled");
	}

	public int GetCurrentZoneIdx()
	{
		var room = PhotonNetwork.CurrentRoom;
		if (room == null)
		{
			Debug.LogError("PUN2: Current room is null");
			// -1 is the "unknown" result for both no room and a missing ZoneIdx property.
			return -1;
		}
		if (!room.CustomProperties.ContainsKey("ZoneIdx"))
		{
			Debug.LogError("PUN2: ZoneIdx is not defined for the room");
			return -1;
		}
		return (int)room.CustomProperties["ZoneIdx"];
	}

	public bool inGame => controllerState == ControllerState.InGame;
	public bool inMenu => controllerState == ControllerState.InMenu;
	public bool isIdle => controllerState == ControllerState.Idle;

	/// <summary>
	/// True for both Detailed and Verbose.
	/// </summary>
	public bool logDetailed => logLevel != LogLevel.Normal;
	public bool logVerbose => logLevel == LogLevel.Verbose;

	/// <summary>
	/// Sent to others and kept in the room cache, so players who join later still receive the
	/// event.
	/// </summary>
	public readonly RaiseEventOptions CommonRaiseEventOpts = new RaiseEventOptions
	{
		Receivers = ReceiverGroup.Others,
		CachingOption = EventCaching.AddToRoomCache
	};
	public readonly RaiseEventOptions ReOptsDoNotCache = new RaiseEventOptions
	{
		Receivers = ReceiverGroup.Others,
		CachingOption = EventCaching.DoNotCache
	};

	/// <summary>
	/// The All variants also deliver the event back to the sender.
	/// </summary>
	public readonly RaiseEventOptions ReOptsAll = new RaiseEventOptions
	{
		Receivers = ReceiverGroup.All,
		CachingOption = EventCaching.AddToRoomCache
	};
	public readonly RaiseEventOptions ReOptsAllDoNotCache = new RaiseEventOptions
	{
		Receivers = ReceiverGroup.All,
		CachingOption = EventCaching.DoNotCache
	};

	public readonly SendOptions CommonSendOpts = SendOptions.SendReliable;
	public readonly SendOptions SendOptsUnreliable = SendOptions.SendUnreliable;

	public readonly TypedLobby customLobby = new TypedLobby("LUS2Lobby", LobbyType.Default);

	public void RaiseEvent(PUN2CustomEvents eventCode, ObjLocation objLocation)
	{
		if (!CanSendEvent)
			return;

		// Order must match GetObjLocation: element 0 is the guid as a string, element 1 the room
		// number.
		object[] objectData = { objLocation.guid.ToString(), objLocation.roomNumber };

		PhotonNetwork.RaiseEvent((byte)eventCode, objectData, CommonRaiseEventOpts, CommonSendOpts);
	}

	public void RaiseWinEvent()
	{
		if (!CanSendEvent)
			return;

		// Sent to others only, so this client does not get its own Win event; it leaves and pauses
		// here, while receivers also show the win screen in OnWinEvent.
		PhotonNetwork.RaiseEvent((byte)PUN2CustomEvents.Win, null, CommonRaiseEventOpts, CommonSendOpts);
		LeaveGameAndSetToPause();
	}

	public bool CanSendEvent
	{
		get
		{
			if (!PhotonNetwork.InRoom)
			{
				// Refusals are logged only at Verbose level.
				if (logVerbose)
					Debug.LogError("Trying to send event while not in game");
				return false;
			}
			if (!eventsOn)
			{
				if (logVerbose)
					Debug.LogError("Trying to send event while events are off");
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Unity's integer Random.Range excludes the upper bound, so this yields "player1" to
	/// "player998".
	/// </summary>
	public string GetRandomPlayerName() => "player" + Random.Range(1, 999);

	public int UpdateCachedRoomList(List<RoomInfo> roomList)
	{
		// Updates arrive as deltas: entries flagged RemovedFromList are dropped, and every other
		// entry adds or replaces the cached one by name.
		foreach (RoomInfo ri in roomList)
		{
			// Remove room from cached room list if it got closed, became invisible or was marked as removed
			if (ri.RemovedFromList)
				cachedRoomList.Remove(ri.Name);
			else
				cachedRoomList[ri.Name] = ri;
		}
		// Fires on every call, even when the incoming list is empty.
		onGameZoneListChange?.Invoke(MultiplayerGameList);
		return cachedRoomList.Count;
	}

	public void ClearCachedRoomList()
	{
		cachedRoomList.Clear();
	}

	public void OnJoinedGameActions()
	{
		var room = PhotonNetwork.CurrentRoom;

		DebugHelper.Orange($"PUN2: Player '{PhotonNetwork.NickName}' has joined {room.Name}");

		// A room without a seed cannot rebuild the shared zone, so the join is reported as failed.
		if (!room.CustomProperties.ContainsKey("Seed"))
		{
			Debug.LogError("PUN2: Seed property is not saved in the room properties. Cannot join");
			gameConnectionProps.callback?.Invoke(false);
			LoadConnectionErrorScreen();
			return;
		}
		multiplayerSeed = (int)room.CustomProperties["Seed"];
		DebugHelper.Orange("Multiplayer zone seed is: " + multiplayerSeed);

		// Rooms marked RequireEditor reject clients that are not running inside the Unity Editor.
		if (room.CustomProperties.ContainsKey("RequireEditor") && (bool)room.CustomProperties["RequireEditor"] && !Application.isEditor)
		{
			Debug.LogError("PUN2: Room is created in a debug mode, which requires Unity Editor to connect. Cannot connect not from Unity Editor.");
			gameConnectionProps.callback?.Invoke(false);
			LoadConnectionErrorScreen();
			return;
		}

		lastGameZoneIndex = GetCurrentZoneIdx();
		// Stops incoming message dispatch from here on; nothing in this class turns it back on.
		DisableCustomPUN2Events();
		// The switch happens before gameName is written, so the name lands in the multiplayer
		// profile that SaveGame then stores.
		PlayerProfileController.SwitchMode(PlayerProfileController.ProfileMode.Multiplayer);
		PlayerProfileController.Profile.gameName = PhotonNetwork.CurrentRoom.Name;
		DebugHelper.Cyan("Saving game to multiplayer profile");
		Game.SaveGame();
		SetConnectionState(csInGame);
		// The callback runs last, after the controller is already in csInGame.
		gameConnectionProps.callback?.Invoke(true);
	}

	/// <summary>
	/// Gives "game1" to "game998", the same range as player names.
	/// </summary>
	public string GetRandomGameName() => "game" + Random.Range(1, 999);

	public void LoadConnectionErrorScreen(UIMultiplayerStartScreenArgs.ScreenMode startScreenMode = UIMultiplayerStartScreenArgs.ScreenMode.ShowConnectionError)
	{
		DebugHelper.Orange("PUN2: Returning to main menu");
		// Reports failure to the pending request, if there is one.
		gameConnectionProps?.callback?.Invoke(false);
		// Already in the main menu: the screen is shown directly; otherwise it is shown once the
		// menu scene has loaded.
		if (SceneLoader.IsMainMenuScene)
		{
			LoadMultiplayerStartScreen();
		}
		else
		{
			multiplayerStartScreenMode = startScreenMode;
			SceneLoader.LoadMainMenuScene(LoadMultiplayerStartScreen);
		}
	}

	public bool IsCharacterSelected => PlayerProfileController.Profile.profileSettings.isCharacterSelected;

	public CharacterType FixCharacterType()
	{
		// The prologue character is never used online; it is swapped for Detective, and the
		// profile keeps the change.
		if (PlayerProfileController.CurrentCharacter == CharacterType.MummyPrologue)
		{
			PlayerProfileController.CurrentCharacter = CharacterType.Detective;
		}
		return PlayerProfileController.CurrentCharacter;
	}

	public bool IsPlayerNameSaved
	{
		get
		{
			string playerName = PlayerProfileController.Profile.profileSettings.profileName;
			// "Unnamed_Player" counts as no saved name.
			return !string.IsNullOrEmpty(playerName) && playerName != "Unnamed_Player";
		}
	}

	public string FixPlayerName()
	{
		var profSetData = PlayerProfileController.Profile.profileSettings;

		if (!IsPlayerNameSaved)
		{
			// The random name is written to the profile settings, so later calls reuse it.
			profSetData.profileName = GetRandomPlayerName();
		}
		PhotonNetwork.NickName = profSetData.profileName;

		return profSetData.profileName;
	}

	private string FixGameName()
	{
		string gameName = PlayerProfileController.Profile.gameName;
		if (String.IsNullOrEmpty(gameName))
		{
			gameName = GetRandomGameName();
		}

		// trying to find free name
		// this is only possibility to try to find free name through the cachedRoomList, as PUNwiki says
		bool symbolAdded = false;
		for (int i = 0; i < 100; i++)
		{
			if (!cachedRoomList.ContainsKey(gameName))
			{
				PlayerProfileController.Profile.gameName = gameName;
				return gameName;
			}
			if (!symbolAdded)
			{
				gameName += "_";
				symbolAdded = true;
			}
			gameName += Random.Range(1, 10).ToString();
		}
		Debug.LogError("Cannot find free game name");
		// After 100 failed tries the profile name is cleared and null is returned.
		PlayerProfileController.Profile.gameName = null;
		return null;
	}

	private void InitConnectionStates()
	{
		// Each state gets this controller, so it can read its props and switch to other states.
		csDisconnected = new P2CDisconnected(this);
		csConnectingToServer = new P2CConnectingToServer(this);
		csWaitBeforeJoinLobby = new P2CWaitBeforeJoinLobby(this);
		csJoiningLobby = new P2CJoiningLobby(this);
		csInLobby = new P2CInLobby(this);
		csJoinGame = new P2CJoinGame(this);
		csJoinRandomGame = new P2CJoinRandomGame(this);
		csCreateGame = new P2CCreateGame(this);
		csJoinRandomOrCreateGame = new P2CJoinRandomOrCreateGame(this);
		csJoinByNameOrCreateGame = new P2CJoinByNameOrCreateGame(this);
		csInGame = new P2CInGame(this);
		csLeavingGame = new P2CLeavingGame(this);
		csWaitBeforeReconnect = new P2CWaitBeforeReconnect(this);
		csWaitBeforeRejoinLobby = new P2CWaitBeforeRejoinLobby(this);
	}

	// Receiving Events from Server

	//This function takes the photon event data and interprets it to retrieve
	//the custom properties of the object.
	private ObjLocation GetObjLocation(object data)
	{
		// Throws if the payload is not the two-element array written by RaiseEvent.
		object[] d = (object[]) data;
		return new ObjLocation() { guid = new Guid((string) d[0]), roomNumber = (int) d[1] };
	}

	private void LoadMultiplayerStartScreen()
	{
		// Uses the mode stored in multiplayerStartScreenMode, then starts connecting as
		// SetInMenuState does, but without its early return.
		UIScreenManager.Instance.Show(UIScreenName.MultiplayerStart,
			new UIMultiplayerStartScreenArgs
			{
				gameStartMode = multiplayerStartScreenMode
			});
		controllerState = ControllerState.InMenu;
		SetConnectionState(csConnectingToServer);
		PlayerProfileController.SwitchMode(PlayerProfileController.ProfileMode.Multiplayer);
	}

	/// <summary>
	/// Unity's integer Random.Range excludes the maximum, so the result is a valid index into
	/// multiplayerZones.
	/// </summary>
	public int GetRandomZoneIdx()
	{
		var list = MultiplayerZoneList.Instance;
		return Random.Range(0, list.multiplayerZones.Length);
	}

	public enum ControllerState { Idle, InMenu, InGame }

	private PUN2ConnectionState GetConnectionStateForGameConnectionMode()
	{
		// With no pending request there is no required state.
		if (gameConnectionProps == null)
		{
			return null;
		}
		switch (gameConnectionProps.connectionMode)
		{
			case GameConnectionProps.GameConnectionMode.Create:			return csCreateGame;
			case GameConnectionProps.GameConnectionMode.JoinByName:		return csJoinGame;
			case GameConnectionProps.GameConnectionMode.JoinRandom:		return csJoinRandomGame;
			case GameConnectionProps.GameConnectionMode.JoinRandomOrCreate:	return csJoinRandomOrCreateGame;
			case GameConnectionProps.GameConnectionMode.JoinByNameOrCreate:	return csJoinByNameOrCreateGame;
		}
		// Throws for any mode missing from the switch.
		throw new Exception("Unknown game connection mode");
	}

	public bool CheckConnectionStateForGameConnectionMode(out PUN2ConnectionState requiredState)
	{
		// Called before Start, when there is no active state, this throws.
		if (connectionState == null)
		{
			throw new Exception("Connection state is empty");
		}
		// With no pending request, requiredState is null and the result is false, because the
		// active state is never null here.
		requiredState = GetConnectionStateForGameConnectionMode();
		return connectionState == requiredState;
	}

	//Other methods
	private void OnLeaveGameCallbackForReconnect()
	{
		// Removes itself first so it runs once per leave; the flag reset after JoinGameByName
		// keeps the visited flags, which that call had marked for rebuild.
		onLeaveGame -= OnLeaveGameCallbackForReconnect;
		JoinGameByName(onReconnectGameComplete);
		isVisitedRoomsListInvalid = false;
	}

	/// <summary>
	/// Runs after the room has been left; loads the main menu and opens the first multiplayer menu
	/// screen there.
	/// </summary>
	private void LeaveGameToMenuCallback()
	{
		onLeaveGame -= LeaveGameToMenuCallback;
		SceneLoader.LoadMainMenuScene(() =>
		{
			UIScreenManager.Instance.Show(UIScreenName.MultiplayerFirstMenu);
		});
	}

	public void OnLeaveGameActions()
	{
		// Handlers may remove themselves during this call; delegates are immutable, so the
		// invocation already under way still reaches every handler.
		onLeaveGame?.Invoke();
	}

	public enum LogLevel { Normal, Detailed, Verbose }

	/// <summary>
	/// zoneIdx keeps its default of -1 unless the mode is Create or JoinByNameOrCreate.
	/// </summary>
	public class GameConnectionProps
	{
		public enum GameConnectionMode { Create, JoinByName, JoinRandom, JoinRandomOrCreate, JoinByNameOrCreate }
		public GameConnectionMode connectionMode;
		public string gameName;
		public string playerName;
		public int zoneIdx = -1;
		public Action<bool> callback;
	}

	public event System.Action<RoomInfo[]> onGameZoneListChange;
	public event System.Action onLeaveGame;
	public event Action<bool> onReconnectGameComplete;

	public void OnCustomPUN2Event(EventData photonEvent)
	{
		// EventReceived delivers all Photon events, including PUN's own; codes not listed below
		// fall through the switch with no effect.
		PUN2CustomEvents eventCode = (PUN2CustomEvents)photonEvent.Code;

		switch (eventCode)
		{
			case PUN2CustomEvents.ConfirmEnemyOwnership:
				enemyEvents.OnConfirmEnemyOwnership(photonEvent);
				break;
			case PUN2CustomEvents.EnemyChangeState:
				enemyEvents.OnEnemyChangeState(photonEvent);
				break;
			case PUN2CustomEvents.EnemyRequestState:
				enemyEvents.OnEnemyRequestState(photonEvent);
				break;
			case PUN2CustomEvents.ResurrectEnemies:
				enemyEvents.OnResurrectEnemies(photonEvent);
				break;
			case PUN2CustomEvents.PlayerChangeRoom:
				playerEvents.OnPlayerChangeRoom(photonEvent);
				break;
			case PUN2CustomEvents.PlayerDropsItem:
				playerEvents.OnPlayerDropsItem(photonEvent);
				break;
			case PUN2CustomEvents.PlayerInstantiation:
				playerEvents.OnPlayerInstantiation(photonEvent);
				break;
			case PUN2CustomEvents.SendEnemyDestination:
				enemyEvents.OnReceiveEnemyDestination(photonEvent);
				break;
			case PUN2CustomEvents.SetClientAsEnemyOwner:
				enemyEvents.OnSetClientAsEnemyOwner(photonEvent);
				break;
			case PUN2CustomEvents.VolunteerForEnemyOwner:
				enemyEvents.OnVolunteerForEnemyOwner(photonEvent);
				break;
			case PUN2CustomEvents.KillEnemy:
				enemyEvents.OnKillEnemy(photonEvent);
				break;
			case PUN2CustomEvents.Win:
				OnWinEvent();
				break;
			case PUN2CustomEvents.ObjPicked:
			// These three share one payload format and go to the zone manager through
			// OnCommonEvent.
			case PUN2CustomEvents.ChestOpened:
			case PUN2CustomEvents.ObjDestroyed:
				OnCommonEvent(photonEvent, eventCode);
				break;
		}
	}

	private void OnCommonEvent(EventData photonEvent, PUN2CustomEvents eventCode)
	{
		ZoneManager.Instance.OnPUN2CustomEvent(eventCode, GetObjLocation(photonEvent.CustomData));
	}

	private void OnWinEvent()
	{
		// Receivers leave and pause, then get the win screen on top.
		LeaveGameAndSetToPause();
		UIScreenManager.Instance.Show(UIScreenName.MultiplayerWin);
	}

	#region Callbacks

	/// <summary>
	/// Called when the game recieves a confirmation of connecting to the Photon master server
	/// </summary>
	public override void OnConnected()
	{
		// Every Photon callback in this region goes to the active state unchanged, so how a
		// callback is handled depends on which state is current.
		connectionState.OnConnected();
	}

	/// <summary>
	/// Called when the player has left the room successfully
	/// </summary>
	public override void OnLeftRoom()
	{
		connectionState.OnLeftRoom();
	}

	/// <summary>
	/// Called when the room failed to create for whatever reason
	/// </summary>
	public override void OnCreateRoomFailed(short returnCode, string message)
	{
		connectionState.OnCreateRoomFailed(returnCode, message);
	}

	public override void OnJoinRoomFailed(short returnCode, string message)
	{
		// Passed on as is, so the active state decides whether to retry or fall back.
		connectionState.OnJoinRoomFailed(returnCode, message);
	}

	/// <summary>
	/// Called when the room successfully has created
	/// </summary>
	public override void OnCreatedRoom()
	{
		connectionState.OnCreatedRoom();
	}

	/// <summary>
	/// Called when a lobby has been joined
	/// </summary>
	public override void OnJoinedLobby()
	{
		connectionState.OnJoinedLobby();
	}

	/// <summary>
	/// When a lobby has been left
	/// </summary>
	public override void OnLeftLobby()
	{
		connectionState.OnLeftLobby();
	}

	/// <summary>
	/// When disconnecting from the server
	/// </summary>
	public override void OnDisconnected(DisconnectCause cause)
	{
		connectionState.OnDisconnected(cause);
	}

	/// <summary>
	/// When a room has been joined
	/// </summary>
	public override void OnJoinedRoom()
	{
		connectionState.OnJoinedRoom();
	}

	/// <summary>
	/// Called when a JoinRandom() call failed.
	/// </summary>
	public override void OnJoinRandomFailed(short returnCode, string message)
	{
		connectionState.OnJoinRandomFailed(returnCode, message);
	}

	/// <summary>
	/// Called when the client is connected to the master server.
	/// </summary>
	public override void OnConnectedToMaster()
	{
		connectionState.OnConnectedToMaster();
	}

	/// <summary>
	/// Called when PUN sends the RoomList after having joined a lobby.
	/// </summary>
	public override void OnRoomListUpdate(List<RoomInfo> roomList)
	{
		connectionState.OnRoomListUpdate(roomList);
	}

	public override void OnPlayerEnteredRoom(Player newPlayer)
	{
		// Forwarded like the other callbacks; this controller keeps no player list of its own.
		connectionState.OnPlayerEnteredRoom(newPlayer);
	}

	private bool[] VisitedRooms
	{
		get
		{
			// A null array is retried on each read until the zone manager can supply a room list.
			if (_visitedRooms == null || isVisitedRoomsListInvalid)
			{
				if (isVisitedRoomsListInvalid)
				{
					_visitedRooms = null;
					isVisitedRoomsListInvalid = false;
				}
				var zoneMgr = ZoneGenerationManager.Instance;
				if (zoneMgr != null)
				{
					var rooms = zoneMgr.curZoneRooms;
					if (rooms != null)
					{
						// Example: a zone with 12 rooms gives bool[12], covering room numbers 1 to
						// 12.
						_visitedRooms = new bool[rooms.Length];
					}
				}
			}
			return _visitedRooms;
		}
	}

	public void MarkRoomAsVisited(int roomNumber)
	{
		if (VisitedRooms == null)
		{
			Debug.LogError("PUN2: cannot mark room as visited. Room list is empty");
			return;
		}

		// Room numbers start at 1: room 1 maps to index 0, and room 0 or any number above the room
		// count is rejected.
		var roomIdx = roomNumber - 1;
		if (roomIdx < 0 || roomIdx >= VisitedRooms.Length)
		{
			Debug.LogError("PUN2: cannot mark room as visited. Room number does not match room count");
			return;
		}
		VisitedRooms[roomIdx] = true;
	}

	public bool IsRoomVisited(int roomNumber)
	{
		if (VisitedRooms == null)
		{
			// With no room list, or a room number out of range, a room counts as not visited.
			return false;
		}

		var roomIdx = roomNumber - 1;
		if (roomIdx < 0 || roomIdx >= VisitedRooms.Length)
		{
			return false;
		}
		return VisitedRooms[roomIdx];
	}

	public void ChangePlayerCountInRoom(int roomNumber, int inc)
	{
		// Read, add, clamp: a count of 2 with inc of -3 gives 0, never a negative number.
		int newCount = GetPlayerCountInRoom(roomNumber) + inc;
		if (newCount < 0)
		{
			newCount = 0;
		}

		Photon.Realtime.Room room = PhotonNetwork.CurrentRoom;
		var roomPropes = new Hashtable();
		// Only this room's key is sent, so the other room properties are left as they are.
		roomPropes.Add(GetRoomKey(roomNumber), newCount);
		room.SetCustomProperties(roomPropes);
	}

	public int GetPlayerCountInRoom(int roomNumber)
	{
		Hashtable roomPropes = PhotonNetwork.CurrentRoom.CustomProperties;
		string roomKey = GetRoomKey(roomNumber);
		if (roomPropes.ContainsKey(roomKey))
		{
			return (int)roomPropes[roomKey];
		}
		// A room number with no stored key counts as empty.
		return 0;
	}

	private void OnLeaveGameCallbackForReconnectAfterWin()
	{
		// Removes itself first, like the other leave handlers, so it runs only once.
		onLeaveGame -= OnLeaveGameCallbackForReconnectAfterWin;

		if (PhotonNetwork.InRoom)
		{
			Debug.LogError("PUN2: Attempt to join game while not disconnected from the previous one. Use ReconnectToPreviousGame or disconnect first using csLeavingGame connection state");
			return;
		}

		string gameName = PlayerProfileController.Profile?.gameName;
		if (String.IsNullOrEmpty(gameName))
		{
			Debug.LogError("PUN2: Joining game by name, but game name is not defined");
			LoadConnectionErrorScreen();
			return;
		}

		var playerName = FixPlayerName();
		FixCharacterType();

		// JoinByNameOrCreate gets lastGameZoneIndex as its zone.
		gameConnectionProps = new GameConnectionProps
		{
			connectionMode = GameConnectionProps.GameConnectionMode.JoinByNameOrCreate,
			gameName = gameName,
			playerName = playerName,
			zoneIdx = lastGameZoneIndex,
			callback = onReconnectGameComplete
		};

		controllerState = ControllerState.InGame;
		SetConnectionState(csJoinByNameOrCreateGame);
	}

	private void LeaveGameAndSetToPause()
	{
		// Removing before adding keeps one subscription even if a win is raised and received in
		// the same session.
		onLeaveGame -= OnLeaveGameToPause;
		onLeaveGame += OnLeaveGameToPause;
		SetConnectionState(csLeavingGame);
	}

	private void OnLeaveGameToPause()
	{
		onLeaveGame -= OnLeaveGameToPause;
		// Pauses gameplay only once the leave has finished, through onLeaveGame.
		GamePlayStateManager.Inst.SetPause(true);
	}

	private string GetRoomKey(int roomNumber)
	{
		// Example: room 3 is stored under "room_3" in the room's custom properties.
		return "room_" + roomNumber;
	}

	#endregion
}
