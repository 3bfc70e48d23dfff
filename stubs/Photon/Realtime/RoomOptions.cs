// Stand-in for Photon.Realtime's RoomOptions and MatchmakingMode: the settings a room is created with.
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
	public class RoomOptions
	{
		public bool IsVisible = true;
		public bool IsOpen = true;
		public byte MaxPlayers;
		// How long (ms) the room outlives its last player; 0 = it closes when empty.
		public int EmptyRoomTtl;
		public Hashtable CustomRoomProperties;
		// The custom property keys that the lobby's room list shows.
		public string[] CustomRoomPropertiesForLobby;
	}

	public enum MatchmakingMode : byte
	{
		FillRoom = 0,
		SerialMatching = 1,
		RandomMatching = 2
	}
}
