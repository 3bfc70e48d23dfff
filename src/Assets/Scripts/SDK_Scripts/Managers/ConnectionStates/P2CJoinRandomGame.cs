using Photon.Pun;

/// <summary>
/// Joins any open co-op game of the lobby.
/// </summary>
public class P2CJoinRandomGame : P2CGameConnectionState
{
	public P2CJoinRandomGame(PUN2Controller p2c) : base(p2c)
	{
	}

	protected override bool Connect()
	{
		DebugHelper.Orange("PUN2: joining a random game");
		return PhotonNetwork.JoinRandomRoom();
	}
}
