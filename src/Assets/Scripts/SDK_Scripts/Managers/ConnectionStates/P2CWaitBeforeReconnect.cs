using UnityEngine;

/// <summary>
/// The connection to the server is lost: waits a moment and connects again. After several failed attempts the
/// player is shown the connection error (the menu then keeps trying).
/// </summary>
public class P2CWaitBeforeReconnect : P2CWaitState
{
	private const float WaitTime = 2f;
	private const int MaxAttempts = 5;

	private int attempts;

	public P2CWaitBeforeReconnect(PUN2Controller p2c) : base(p2c)
	{
	}

	protected override float Delay => WaitTime;

	public void ResetAttempts()
	{
		attempts = 0;
	}

	public override void Start()
	{
		base.Start();
		attempts++;
	}

	protected override void Proceed()
	{
		if (attempts > MaxAttempts)
		{
			Debug.LogError("PUN2: cannot reconnect to the server after " + MaxAttempts + " attempts");
			ResetAttempts();
			p2c.LoadConnectionErrorScreen(p2c.inGame
				? UIMultiplayerStartScreenArgs.ScreenMode.ShowReconnectError
				: UIMultiplayerStartScreenArgs.ScreenMode.ShowConnectionError);
			return;
		}

		p2c.SetConnectionState(p2c.csConnectingToServer);
	}

	public override void OnDisconnected(Photon.Realtime.DisconnectCause cause)
	{
	}
}
