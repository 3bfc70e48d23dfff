// Stand-in for Photon.Realtime.LoadBalancingClient (PhotonNetwork.NetworkingClient): here only its EventReceived
// event, raised for every event delivered to the local player.
using System;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
	public class LoadBalancingClient
	{
		public event Action<EventData> EventReceived;

		internal void RaiseEventReceived(EventData data) => EventReceived?.Invoke(data);

		internal void Reset() => EventReceived = null;
	}
}
