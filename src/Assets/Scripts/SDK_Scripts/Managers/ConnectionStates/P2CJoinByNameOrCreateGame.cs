using Photon.Pun;

/// <summary>
/// Joins the co-op game of the given name, or creates it in the given zone if it is gone (back into a game after a
/// win or a lost connection).
/// </summary>
public class P2CJoinByNameOrCreateGame : P2CGameConnectionState
{
	public P2CJoinByNameOrCreateGame(PUN2Controller p2c) : base(p2c)
	{
	}

	protected override bool Connect()
	{
		if (string.IsNullOrEmpty(props.gameName))
			return false;

		DebugHelper.Orange("PUN2: joining or creating game '" + props.gameName + "' in zone " + props.zoneIdx);
		return PhotonNetwork.JoinOrCreateRoom(props.gameName, CreateRoomOptions(props.zoneIdx), p2c.customLobby);
	}
}
