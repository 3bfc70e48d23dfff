using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

/// <summary>
/// Connects to the Photon master server; once connected, the client goes to the game lobby.
/// </summary>
public class P2CConnectingToServer : PUN2ConnectionState
{
	public P2CConnectingToServer(PUN2Controller p2c) : base(p2c)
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

		if (IsReadyForMatchmaking)
		{
			p2c.SetConnectionState(p2c.csJoiningLobby);
			return;
		}

		// Connected or on the way (e.g. back from a game server): wait for OnConnectedToMaster
		if (!IsOffline)
			return;

		PhotonNetwork.GameVersion = Application.version;
		if (!PhotonNetwork.ConnectUsingSettings())
		{
			Debug.LogError("PUN2: cannot start connecting to the server");
			p2c.SetConnectionState(p2c.csWaitBeforeReconnect);
		}
	}

	public override void OnConnected()
	{
		DebugHelper.Orange("PUN2: connected to the server");
	}

	public override void OnConnectedToMaster()
	{
		DebugHelper.Orange("PUN2: connected to the master server. Nick: " + PhotonNetwork.NickName);
		((P2CWaitBeforeReconnect)p2c.csWaitBeforeReconnect).ResetAttempts();
		p2c.SetConnectionState(p2c.csWaitBeforeJoinLobby);
	}
}
