// Stand-in for Photon.Realtime's DisconnectCause and ClientState: why a client lost its connection, and where the
// client is on its way through connect / lobby / room.
namespace Photon.Realtime
{
	/// <summary>
	/// Fewer members than Photon's enum, so numbers differ from it.
	/// </summary>
	public enum DisconnectCause
	{
		None,
		ExceptionOnConnect,
		Exception,
		ServerTimeout,
		ClientTimeout,
		DisconnectByServerLogic,
		DisconnectByServerReasonUnknown,
		InvalidAuthentication,
		MaxCcuReached,
		InvalidRegion,
		OperationNotAllowedInCurrentState,
		DisconnectByClientLogic
	}

	public enum ClientState
	{
		PeerCreated,
		ConnectingToMasterServer,
		ConnectedToMasterServer,
		JoiningLobby,
		JoinedLobby,
		Joining,
		Joined,
		Leaving,
		Disconnecting,
		Disconnected
	}
}
