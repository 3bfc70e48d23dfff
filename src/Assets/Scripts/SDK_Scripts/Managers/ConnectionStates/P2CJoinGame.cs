using Photon.Pun;

/// <summary>
/// Joins the co-op game of the given name.
/// </summary>
public class P2CJoinGame : P2CGameConnectionState
{
	public P2CJoinGame(PUN2Controller p2c) : base(p2c)
	{
	}

	protected override bool Connect()
	{
		if (string.IsNullOrEmpty(props.gameName))
			return false;

		DebugHelper.Orange("PUN2: joining game '" + props.gameName + "'");
		return PhotonNetwork.JoinRoom(props.gameName);
	}
}
