// Stand-in for Photon.Realtime.Player: a player in a room (actor number, nickname, custom properties). Here the only
// player is the local one.
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
	public class Player
	{
		public int ActorNumber { get; internal set; } = -1;
		public readonly bool IsLocal;
		public string NickName { get; set; } = "";
		public string UserId { get; internal set; }
		public Hashtable CustomProperties { get; } = new Hashtable();

		internal Player(bool isLocal, string userId)
		{
			IsLocal = isLocal;
			UserId = userId;
		}

		public bool IsMasterClient
		{
			get
			{
				var room = PhotonNetwork.CurrentRoom;
				return room != null && room.Players.ContainsKey(ActorNumber) && room.MasterClientId == ActorNumber;
			}
		}

		public bool SetCustomProperties(Hashtable propertiesToSet)
		{
			if (propertiesToSet == null) return false;
			var changed = PhotonNetwork.Merge(CustomProperties, propertiesToSet);
			if (PhotonNetwork.InRoom) PhotonNetwork.QueuePlayerPropertiesUpdate(this, changed);
			return true;
		}

		public override string ToString() => $"#{ActorNumber:00} '{NickName}'";
	}
}
