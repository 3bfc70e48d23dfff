using Photon.Pun;
using Photon.Realtime;

/// <summary>
/// Not connected to Photon (single player or outside the multiplayer menus): an open connection is closed.
/// </summary>
public class P2CDisconnected : PUN2ConnectionState
{
	public P2CDisconnected(PUN2Controller p2c) : base(p2c)
	{
	}

	public override void Start()
	{
		base.Start();
		p2c.ClearCachedRoomList();

		if (!IsOffline && PhotonNetwork.NetworkClientState != ClientState.Disconnecting)
			PhotonNetwork.Disconnect();
	}

	public override void OnDisconnected(DisconnectCause cause)
	{
		DebugHelper.Orange("PUN2: disconnected: " + cause);
	}

	public override void OnConnectedToMaster()
	{
		// A connection that was on its way when the controller went idle
		PhotonNetwork.Disconnect();
	}
}
