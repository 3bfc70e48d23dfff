using Photon.Pun;

/// <summary>
/// Joins the game lobby, whose room list is the list of co-op games.
/// </summary>
public class P2CJoiningLobby : PUN2ConnectionState
{
	public P2CJoiningLobby(PUN2Controller p2c) : base(p2c)
	{
	}

	public override void Start()
	{
		base.Start();

		if (PhotonNetwork.InLobby)
		{
			p2c.SetConnectionState(p2c.csInLobby);
			return;
		}

		if (!IsReadyForMatchmaking)
		{
			p2c.SetConnectionState(p2c.csConnectingToServer);
			return;
		}

		p2c.ClearCachedRoomList();
		if (!PhotonNetwork.JoinLobby(p2c.customLobby))
			p2c.SetConnectionState(p2c.csWaitBeforeRejoinLobby);
	}

	public override void OnJoinedLobby()
	{
		p2c.SetConnectionState(p2c.csInLobby);
	}
}
