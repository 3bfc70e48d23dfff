// Stand-in for PUN2's PhotonNetwork (Photon.Pun), second part: callback targets, the incoming queue that the frame loop
// dispatches (EngineLoop.BeforeUpdate), events raised in the room, custom property updates, network time and networked
// instantiation.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
	public static partial class PhotonNetwork
	{
		private static readonly List<object> callbackTargets = new List<object>();
		private static readonly Queue<(int epoch, int frame, Action action)> incoming = new Queue<(int, int, Action)>();
		// Bumped when the connection ends: what was still on its way from the server is dropped.
		private static int connectionEpoch;
		private static int lastViewId;

		static PhotonNetwork()
		{
			EngineLoop.AfterReset += ResetClient;
		}

		// EngineLoop.Reset (tests): a fresh, disconnected client and an empty server.
		private static void ResetClient()
		{
			connectionEpoch++;
			incoming.Clear();
			callbackTargets.Clear();
			serverRooms.Clear();
			CurrentRoom = null;
			CurrentLobby = null;
			NetworkClientState = ClientState.PeerCreated;
			IsMessageQueueRunning = true;
			LocalPlayer.ActorNumber = -1;
			LocalPlayer.NickName = "";
			LocalPlayer.CustomProperties.Clear();
			NetworkingClient.Reset();
			PhotonView.ForgetAll();
			lastViewId = 0;
		}

		public static void AddCallbackTarget(object target)
		{
			if (target != null && !callbackTargets.Contains(target)) callbackTargets.Add(target);
		}

		public static void RemoveCallbackTarget(object target)
		{
			callbackTargets.Remove(target);
		}

		private static void Each<T>(Action<T> call) where T : class
		{
			foreach (var target in callbackTargets.ToArray())
				if (target is T t && callbackTargets.Contains(target)) call(t);
		}

		// Something the server answers, after a round trip: the request goes out at the end of this frame, the answer is in
		// on the next and the service loop dispatches it on the frame after, in order.
		private static void Later(Action action)
		{
			incoming.Enqueue((connectionEpoch, UnityEngine.Time.frameCount + 2, action));
			EngineLoop.BeforeUpdate -= Dispatch;
			EngineLoop.BeforeUpdate += Dispatch;
		}

		// Something that reaches this client through the server while it stays in the current room.
		internal static void LaterInRoom(Action action)
		{
			var room = CurrentRoom;
			Later(() => { if (CurrentRoom == room) action(); });
		}

		private static void Dispatch()
		{
			if (!IsMessageQueueRunning) return;
			CloseExpiredRooms();
			while (incoming.Count > 0 && incoming.Peek().frame <= UnityEngine.Time.frameCount && IsMessageQueueRunning)
			{
				var (epoch, _, action) = incoming.Dequeue();
				if (epoch == connectionEpoch) action();
			}
		}

		// Network time (seconds), the same for every client of the room; here it follows the frame loop's clock.
		public static double Time => UnityEngine.Time.unscaledTime;

		public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
		{
			if (!InRoom || eventCode >= 200)
			{
				Debug.LogWarning("PhotonNetwork.RaiseEvent(" + eventCode + ") failed: " + (InRoom ? "codes 200 and up are reserved." : "the client is not in a room."));
				return false;
			}
			var options = raiseEventOptions ?? RaiseEventOptions.Default;
			bool toLocal = options.TargetActors != null
				? Array.IndexOf(options.TargetActors, LocalPlayer.ActorNumber) >= 0
				: options.Receivers == ReceiverGroup.All || (options.Receivers == ReceiverGroup.MasterClient && IsMasterClient);
			if (!toLocal) return true;
			var data = new EventData { Code = eventCode, CustomData = eventContent, Sender = LocalPlayer.ActorNumber };
			LaterInRoom(() => DeliverEvent(data));
			return true;
		}

		private static void DeliverEvent(EventData data)
		{
			NetworkingClient.RaiseEventReceived(data);
			Each<IOnEventCallback>(c => c.OnEvent(data));
		}

		// Writes the given properties into a room's or player's table (a null value removes the key) and returns them.
		internal static Hashtable Merge(Hashtable target, Hashtable changes)
		{
			var changed = new Hashtable();
			foreach (var kv in changes)
			{
				if (kv.Value == null) target.Remove(kv.Key);
				else target[kv.Key] = kv.Value;
				changed[kv.Key] = kv.Value;
			}
			return changed;
		}

		internal static void QueueRoomPropertiesUpdate(Hashtable changed)
		{
			LaterInRoom(() => Each<IInRoomCallbacks>(c => c.OnRoomPropertiesUpdate(changed)));
		}

		internal static void QueuePlayerPropertiesUpdate(Player player, Hashtable changed)
		{
			LaterInRoom(() => Each<IInRoomCallbacks>(c => c.OnPlayerPropertiesUpdate(player, changed)));
		}

		// Instantiates a prefab from Resources for the room; its PhotonViews get new view ids owned by the local player.
		public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
		{
			if (!InRoom)
			{
				Debug.LogError("PhotonNetwork.Instantiate(" + prefabName + ") failed: the client is not in a room.");
				return null;
			}
			var prefab = Resources.Load<GameObject>(prefabName);
			if (prefab == null)
			{
				Debug.LogError("PhotonNetwork.Instantiate(): no prefab '" + prefabName + "' in Resources.");
				return null;
			}
			var go = UnityEngine.Object.Instantiate(prefab, position, rotation);
			foreach (var view in go.GetComponentsInChildren<PhotonView>(true))
			{
				view.ViewID = AllocateViewId();
				view.OwnerActorNr = LocalPlayer.ActorNumber;
			}
			return go;
		}

		public static void Destroy(GameObject targetGo)
		{
			if (targetGo != null) UnityEngine.Object.Destroy(targetGo);
		}

		// View ids of a player's objects are actorNumber * 1000 + 1..999.
		private static int AllocateViewId()
		{
			int actor = Math.Max(LocalPlayer.ActorNumber, 0);
			int id;
			do
			{
				lastViewId = lastViewId % 999 + 1;
				id = actor * 1000 + lastViewId;
			} while (PhotonView.Find(id) != null);
			return id;
		}
	}
}
