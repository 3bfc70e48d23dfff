using Photon.Pun;

/// <summary>
/// In the game lobby: the list of games is kept up to date for the menus; a game connection that waited for the
/// lobby goes on from here.
/// </summary>
public class P2CInLobby : PUN2ConnectionState
{
	public P2CInLobby(PUN2Controller p2c) : base(p2c)
	{
	}

	public override void Start()
	{
		base.Start();
		ContinuePendingGameConnection();
	}

	public override void OnJoinedLobby()
	{
	}

	public override void OnLeftLobby()
	{
		if (!p2c.isIdle)
			p2c.SetConnectionState(p2c.csWaitBeforeRejoinLobby);
	}
}
