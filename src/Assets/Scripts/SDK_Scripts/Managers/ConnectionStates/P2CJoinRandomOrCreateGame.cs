using Photon.Pun;
using Photon.Realtime;

/// <summary>
/// Joins any open co-op game of the lobby, or creates one if there is none (multiplayer test mode).
/// </summary>
public class P2CJoinRandomOrCreateGame : P2CGameConnectionState
{
	public P2CJoinRandomOrCreateGame(PUN2Controller p2c) : base(p2c)
	{
	}

	protected override bool Connect()
	{
		int zoneIdx = props.zoneIdx;
		if (zoneIdx < 0 && p2c.testMultiplayerZone != null && MultiplayerZoneList.Instance != null)
			zoneIdx = MultiplayerZoneList.Instance.GetIndex(p2c.testMultiplayerZone);

		string gameName = string.IsNullOrEmpty(props.gameName) ? p2c.GetRandomGameName() : props.gameName;

		DebugHelper.Orange("PUN2: joining a random game or creating '" + gameName + "'");
		return PhotonNetwork.JoinRandomOrCreateRoom(null, 0, MatchmakingMode.FillRoom, p2c.customLobby, null,
			gameName, CreateRoomOptions(zoneIdx));
	}
}
