using Photon.Pun;
using Photon.Realtime;

/// <summary>
/// Connected to (or coming back to) the master server: waits a moment until the client is ready there, then joins
/// the game lobby.
/// </summary>
public class P2CWaitBeforeJoinLobby : P2CWaitState
{
	private const float WaitTime = 0.25f;

	public P2CWaitBeforeJoinLobby(PUN2Controller p2c) : base(p2c)
	{
	}

	protected override float Delay => WaitTime;

	protected override bool CanProceed => IsReadyForMatchmaking || IsOffline;

	protected override void Proceed()
	{
		if (IsOffline)
		{
			p2c.SetConnectionState(p2c.csConnectingToServer);
			return;
		}
		p2c.SetConnectionState(PhotonNetwork.InLobby ? p2c.csInLobby : p2c.csJoiningLobby);
	}

	public override void OnConnectedToMaster()
	{
		// Expected: Update goes on when the delay has passed
	}
}
