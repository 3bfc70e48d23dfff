using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

/// <summary>
/// In a co-op game. Players who come later are told where this client's player is; if the connection is lost the
/// client reconnects and goes back into the same game.
/// </summary>
public class P2CInGame : PUN2ConnectionState
{
	private string gameName;
	private int zoneIdx = -1;

	public P2CInGame(PUN2Controller p2c) : base(p2c)
	{
	}

	public override void Start()
	{
		base.Start();

		Photon.Realtime.Room room = PhotonNetwork.CurrentRoom;
		if (room != null)
		{
			gameName = room.Name;
			zoneIdx = p2c.GetCurrentZoneIdx();
		}
	}

	public override void OnPlayerEnteredRoom(Player newPlayer)
	{
		DebugHelper.Orange("PUN2: player '" + newPlayer.NickName + "' entered the game");

		// The newcomer places its own player; it learns of this client's player from this event
		UnitPlayer player = PlayerManager.instancePlayer;
		if (player == null || !player.isPlaced || ZoneManager.Instance == null)
			return;

		var room = ZoneManager.Instance.actualLocation as Room;
		if (room == null)
			return;

		PUN2Controller.playerEvents.RaiseRemotePlayerPlacementEvent(player.gameObject,
			PlayerManager.Inst.CurrentCharacterSettings.character, room.Number);
	}

	public override void OnLeftRoom()
	{
		DebugHelper.Orange("PUN2: left the game");
		p2c.eventsOn = false;
		try
		{
			p2c.OnLeaveGameActions();
		}
		finally
		{
			if (isCurrent && !p2c.isIdle)
				p2c.SetConnectionState(p2c.csWaitBeforeJoinLobby);
		}
	}

	public override void OnDisconnected(DisconnectCause cause)
	{
		p2c.eventsOn = false;

		if (cause == DisconnectCause.DisconnectByClientLogic || p2c.isIdle || string.IsNullOrEmpty(gameName))
		{
			base.OnDisconnected(cause);
			return;
		}

		Debug.LogWarning("PUN2: connection lost in game '" + gameName + "': " + cause + ". Reconnecting");

		// Back into the same game (or a new one of that name in the same zone) once the connection is back,
		// then the zone is loaded again
		var props = p2c.gameConnectionProps;
		if (props != null)
		{
			props.connectionMode = PUN2Controller.GameConnectionProps.GameConnectionMode.JoinByNameOrCreate;
			props.gameName = gameName;
			props.zoneIdx = zoneIdx;
			props.callback = OnReconnected;
			((P2CGameConnectionState)p2c.csJoinByNameOrCreateGame).isWaitingForLobby = true;
		}

		p2c.SetConnectionState(p2c.csWaitBeforeReconnect);
	}

	private void OnReconnected(bool result)
	{
		if (!result)
			return;

		p2c.DisableCustomPUN2Events();
		LoadingScreen.ShowScreen(SceneLoader.LoadGamePlayScene);
	}
}
