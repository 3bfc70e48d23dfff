using Photon.Pun;

/// <summary>
/// Creates a new co-op game with the chosen name in the chosen multiplayer zone and enters it.
/// </summary>
public class P2CCreateGame : P2CGameConnectionState
{
	public P2CCreateGame(PUN2Controller p2c) : base(p2c)
	{
	}

	protected override bool Connect()
	{
		if (string.IsNullOrEmpty(props.gameName))
			return false;

		DebugHelper.Orange("PUN2: creating game '" + props.gameName + "' in zone " + props.zoneIdx);
		return PhotonNetwork.CreateRoom(props.gameName, CreateRoomOptions(props.zoneIdx), p2c.customLobby);
	}
}
