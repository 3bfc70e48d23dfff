// Stand-in for PUN2's MonoBehaviourPun and MonoBehaviourPunCallbacks (Photon.Pun): a MonoBehaviour with its
// photonView, and one that is a PhotonNetwork callback target while it is enabled, with every callback overridable.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
	public class MonoBehaviourPun : MonoBehaviour
	{
		private PhotonView pvCache;

		public PhotonView photonView
		{
			get
			{
				if (pvCache == null) pvCache = PhotonView.Get(this);
				return pvCache;
			}
		}
	}

	/// <summary>
	/// PUN2's class also implements IWebRpcCallback and IErrorInfoCallback and has more overridable
	/// callbacks; this stub has only these four interfaces and the callbacks below.
	/// </summary>
	public class MonoBehaviourPunCallbacks : MonoBehaviourPun, IConnectionCallbacks, IMatchmakingCallbacks, IInRoomCallbacks, ILobbyCallbacks
	{
		public virtual void OnEnable() => PhotonNetwork.AddCallbackTarget(this);

		public virtual void OnDisable() => PhotonNetwork.RemoveCallbackTarget(this);

		public virtual void OnConnected() { }
		public virtual void OnConnectedToMaster() { }
		public virtual void OnDisconnected(DisconnectCause cause) { }
		public virtual void OnJoinedLobby() { }
		public virtual void OnLeftLobby() { }
		public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
		public virtual void OnCreatedRoom() { }
		public virtual void OnCreateRoomFailed(short returnCode, string message) { }
		public virtual void OnJoinedRoom() { }
		public virtual void OnJoinRoomFailed(short returnCode, string message) { }
		public virtual void OnJoinRandomFailed(short returnCode, string message) { }
		public virtual void OnLeftRoom() { }
		public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
		public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
		public virtual void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged) { }
		public virtual void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps) { }
		public virtual void OnMasterClientSwitched(Player newMasterClient) { }
	}
}
