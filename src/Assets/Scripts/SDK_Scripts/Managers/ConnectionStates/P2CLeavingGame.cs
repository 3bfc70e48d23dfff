using Photon.Pun;

/// <summary>
/// Leaves the current co-op game; those who asked to be told (PUN2Controller.onLeaveGame) go on from there,
/// otherwise the client goes back to the game lobby.
/// </summary>
public class P2CLeavingGame : PUN2ConnectionState
{
	public P2CLeavingGame(PUN2Controller p2c) : base(p2c)
	{
	}

	public override void Start()
	{
		base.Start();

		// Events of the game are over, but the answer to leaving must get through
		p2c.eventsOn = false;
		PhotonNetwork.IsMessageQueueRunning = true;

		if (PhotonNetwork.InRoom)
		{
			if (PhotonNetwork.LeaveRoom(false))
				return;
		}

		Left();
	}

	public override void OnLeftRoom()
	{
		Left();
	}

	public override void OnConnectedToMaster()
	{
	}

	/// <summary> A lost connection leaves the game too; the client then connects again </summary>
	public override void OnDisconnected(Photon.Realtime.DisconnectCause cause)
	{
		DebugHelper.Orange("PUN2: disconnected while leaving the game: " + cause);
		Left();
	}

	private void Left()
	{
		DebugHelper.Orange("PUN2: left the game");
		try
		{
			p2c.OnLeaveGameActions();
		}
		finally
		{
			// Nobody moved the controller on: back to the lobby (connecting again first if the connection is gone)
			if (isCurrent)
				p2c.SetConnectionState(p2c.isIdle ? p2c.csDisconnected : p2c.csWaitBeforeJoinLobby);
		}
	}
}
