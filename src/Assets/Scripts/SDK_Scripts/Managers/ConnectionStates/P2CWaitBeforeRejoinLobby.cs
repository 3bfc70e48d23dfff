/// <summary>
/// The lobby could not be joined or was left: waits a moment and joins it again.
/// </summary>
public class P2CWaitBeforeRejoinLobby : P2CWaitState
{
	private const float WaitTime = 1f;

	public P2CWaitBeforeRejoinLobby(PUN2Controller p2c) : base(p2c)
	{
	}

	protected override float Delay => WaitTime;

	protected override void Proceed()
	{
		p2c.SetConnectionState(IsReadyForMatchmaking ? p2c.csJoiningLobby : p2c.csConnectingToServer);
	}
}
