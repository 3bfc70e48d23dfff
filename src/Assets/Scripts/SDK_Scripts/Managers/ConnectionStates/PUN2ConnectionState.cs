using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

/// <summary>
/// A state of the PUN2Controller connection state machine (P2C* classes): entered with Start, left with Finish,
/// ticked every frame, and handed the Photon callbacks the controller receives while it is the current state.
/// </summary>
public abstract class PUN2ConnectionState
{
	protected readonly PUN2Controller p2c;

	protected PUN2ConnectionState(PUN2Controller p2c)
	{
		this.p2c = p2c;
	}

	public string Name => GetType().Name;

	/// <summary> This is the controller's current state (between Start and Finish) </summary>
	public bool isCurrent { get; private set; }

	public virtual void Start()
	{
		isCurrent = true;
		DebugHelper.Orange("PUN2: connection state " + Name + " (" + p2c.controllerState + ")");
		UpdateDebugState();
	}

	public virtual void Finish()
	{
		isCurrent = false;
	}

	public virtual void Update()
	{
		UpdateDebugState();
	}

	#region Photon callbacks

	public virtual void OnConnected()
	{
	}

	public virtual void OnConnectedToMaster()
	{
		LogIgnored("OnConnectedToMaster");
	}

	/// <summary> The connection is lost: an idle controller stays disconnected, otherwise it connects again </summary>
	public virtual void OnDisconnected(DisconnectCause cause)
	{
		DebugHelper.Orange("PUN2: disconnected in state " + Name + ": " + cause);
		p2c.SetConnectionState(p2c.isIdle ? p2c.csDisconnected : p2c.csWaitBeforeReconnect);
	}

	public virtual void OnJoinedLobby()
	{
		LogIgnored("OnJoinedLobby");
	}

	public virtual void OnLeftLobby()
	{
		LogIgnored("OnLeftLobby");
	}

	public virtual void OnRoomListUpdate(List<RoomInfo> roomList)
	{
		p2c.UpdateCachedRoomList(roomList);
	}

	public virtual void OnCreatedRoom()
	{
		LogIgnored("OnCreatedRoom");
	}

	public virtual void OnCreateRoomFailed(short returnCode, string message)
	{
		LogIgnored("OnCreateRoomFailed");
	}

	public virtual void OnJoinedRoom()
	{
		LogIgnored("OnJoinedRoom");
	}

	public virtual void OnJoinRoomFailed(short returnCode, string message)
	{
		LogIgnored("OnJoinRoomFailed");
	}

	public virtual void OnJoinRandomFailed(short returnCode, string message)
	{
		LogIgnored("OnJoinRandomFailed");
	}

	public virtual void OnLeftRoom()
	{
		LogIgnored("OnLeftRoom");
	}

	public virtual void OnPlayerEnteredRoom(Player newPlayer)
	{
		LogIgnored("OnPlayerEnteredRoom");
	}

	#endregion

	/// <summary> Ready to join the game lobby or a game (connected to the master server or in a lobby) </summary>
	protected static bool IsReadyForMatchmaking =>
		PhotonNetwork.IsConnectedAndReady && !PhotonNetwork.InRoom
		&& (PhotonNetwork.NetworkClientState == ClientState.ConnectedToMasterServer || PhotonNetwork.InLobby);

	/// <summary> The client is neither connected nor on its way to the server </summary>
	protected static bool IsOffline =>
		PhotonNetwork.NetworkClientState == ClientState.PeerCreated
		|| PhotonNetwork.NetworkClientState == ClientState.Disconnected;

	/// <summary> After the lobby is joined: a game connection that waited for it goes on </summary>
	protected bool ContinuePendingGameConnection()
	{
		if (!p2c.inGame || p2c.gameConnectionProps == null)
			return false;

		if (p2c.CheckConnectionStateForGameConnectionMode(out PUN2ConnectionState required))
			return false;

		var gameState = required as P2CGameConnectionState;
		if (gameState == null || !gameState.isWaitingForLobby)
			return false;

		p2c.SetConnectionState(required);
		return true;
	}

	private void UpdateDebugState()
	{
		p2c._connectionState = Name;
		p2c._controllerState = p2c.controllerState.ToString();
		p2c._isMasterClient = PhotonNetwork.IsMasterClient;
		p2c._saveIsMultiplayer = PlayerProfileController.IsMultiplayerMode;
	}

	private void LogIgnored(string callback)
	{
		if (p2c.logVerbose)
			DebugHelper.Orange("PUN2: " + callback + " ignored in state " + Name);
	}
}

/// <summary>
/// A state that waits a while (unscaled time: the game may be paused) and then goes on.
/// </summary>
public abstract class P2CWaitState : PUN2ConnectionState
{
	private float timer;

	protected P2CWaitState(PUN2Controller p2c) : base(p2c)
	{
	}

	protected abstract float Delay { get; }

	/// <summary> May the wait end now (besides the delay) </summary>
	protected virtual bool CanProceed => true;

	protected abstract void Proceed();

	public override void Start()
	{
		base.Start();
		timer = 0f;
	}

	public override void Update()
	{
		base.Update();
		timer += Time.unscaledDeltaTime;
		if (timer >= Delay && CanProceed)
			Proceed();
	}
}

/// <summary>
/// A state that creates or joins a game (room) as PUN2Controller.gameConnectionProps says. It needs the game lobby:
/// if the client is not there yet, it connects first and comes back when the lobby is joined.
/// </summary>
public abstract class P2CGameConnectionState : PUN2ConnectionState
{
	private const string ZoneIdxKey = "ZoneIdx";
	private const string SeedKey = "Seed";
	private const string RequireEditorKey = "RequireEditor";

	/// <summary> How long (ms) a game outlives its last player, so that a player who lost the connection gets back </summary>
	private const int EmptyGameTtl = 30000;

	public bool isWaitingForLobby { get; set; }

	protected P2CGameConnectionState(PUN2Controller p2c) : base(p2c)
	{
	}

	protected PUN2Controller.GameConnectionProps props => p2c.gameConnectionProps;

	public override void Start()
	{
		base.Start();

		if (props == null)
		{
			Debug.LogError("PUN2: no game connection parameters in state " + Name);
			p2c.LoadConnectionErrorScreen();
			return;
		}

		if (!PhotonNetwork.InLobby)
		{
			isWaitingForLobby = true;
			p2c.SetConnectionState(p2c.csConnectingToServer);
			return;
		}

		isWaitingForLobby = false;
		if (!Connect())
		{
			Debug.LogError("PUN2: " + Name + " could not send its request");
			p2c.LoadConnectionErrorScreen();
		}
	}

	/// <summary> Sends the create/join request; false if it could not be sent </summary>
	protected abstract bool Connect();

	public override void OnJoinedRoom()
	{
		p2c.OnJoinedGameActions();
	}

	public override void OnCreatedRoom()
	{
		DebugHelper.Orange("PUN2: game created: " + PhotonNetwork.CurrentRoom?.Name);
	}

	public override void OnCreateRoomFailed(short returnCode, string message)
	{
		Fail("create game", returnCode, message);
	}

	public override void OnJoinRoomFailed(short returnCode, string message)
	{
		Fail("join game", returnCode, message);
	}

	public override void OnJoinRandomFailed(short returnCode, string message)
	{
		Fail("join random game", returnCode, message);
	}

	protected void Fail(string what, short returnCode, string message)
	{
		Debug.LogError("PUN2: failed to " + what + " (" + returnCode + "): " + message);
		p2c.LoadConnectionErrorScreen();
	}

	/// <summary> Settings of a new game in the given multiplayer zone </summary>
	protected RoomOptions CreateRoomOptions(int zoneIdx)
	{
		if (zoneIdx < 0)
			zoneIdx = 0;

		int seed = p2c.useSeed ? p2c.seed : Random.Range(int.MinValue, int.MaxValue);

		return new RoomOptions
		{
			MaxPlayers = PUN2Controller.MaxPlayersInZone,
			IsVisible = true,
			IsOpen = true,
			EmptyRoomTtl = EmptyGameTtl,
			CustomRoomProperties = new ExitGames.Client.Photon.Hashtable
			{
				{ ZoneIdxKey, zoneIdx },
				{ SeedKey, seed },
				{ RequireEditorKey, p2c.mpmNeedsEditor }
			},
			CustomRoomPropertiesForLobby = new[] { ZoneIdxKey }
		};
	}
}
