// Stand-in for PUN2's PhotonView (Photon.Pun): the network identity of a GameObject (view id, owner). With one local
// peer the local player owns every view (IsMine). RPC runs the [PunRPC] methods of that name on the GameObject's
// MonoBehaviours for the targets that include the local player (Others reach nobody here).
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
	public enum RpcTarget
	{
		All,
		Others,
		MasterClient,
		AllBuffered,
		OthersBuffered,
		AllViaServer,
		AllBufferedViaServer
	}

	[System.AttributeUsage(System.AttributeTargets.Method)]
	public class PunRPC : System.Attribute
	{
	}

	public class PhotonView : MonoBehaviour
	{
		private static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();

		public List<Component> ObservedComponents = new List<Component>();

		private int viewId;

		public int ViewID
		{
			get => viewId;
			set
			{
				if (viewId != 0 && views.TryGetValue(viewId, out var old) && old == this) views.Remove(viewId);
				viewId = value;
				if (value != 0) views[value] = this;
			}
		}

		// 0 = no owner set: the room's (the master client's, here the local player's).
		public int OwnerActorNr { get; internal set; }

		public Player Owner =>
			PhotonNetwork.CurrentRoom != null && PhotonNetwork.CurrentRoom.Players.TryGetValue(OwnerActorNr, out var p) ? p : PhotonNetwork.LocalPlayer;

		public bool IsMine => Owner.IsLocal;

		internal static void ForgetAll() => views.Clear();

		public static PhotonView Find(int viewID) => views.TryGetValue(viewID, out var view) && view != null ? view : null;

		public static PhotonView Get(Component component) => component == null ? null : component.GetComponentInParent<PhotonView>();

		private void OnDestroy()
		{
			if (viewId != 0 && views.TryGetValue(viewId, out var v) && v == this) views.Remove(viewId);
		}

		public void RPC(string methodName, RpcTarget target, params object[] parameters)
		{
			if (!RpcAllowed(methodName)) return;
			switch (target)
			{
				case RpcTarget.All:
				case RpcTarget.AllBuffered:
					ExecuteRpc(methodName, parameters);
					break;
				case RpcTarget.MasterClient:
					if (PhotonNetwork.IsMasterClient) ExecuteRpc(methodName, parameters);
					break;
				case RpcTarget.AllViaServer:
				case RpcTarget.AllBufferedViaServer:
					PhotonNetwork.LaterInRoom(() => { if (this != null) ExecuteRpc(methodName, parameters); });
					break;
			}
		}

		public void RPC(string methodName, Player targetPlayer, params object[] parameters)
		{
			if (!RpcAllowed(methodName)) return;
			if (targetPlayer != null && targetPlayer.IsLocal) ExecuteRpc(methodName, parameters);
		}

		private static bool RpcAllowed(string methodName)
		{
			if (PhotonNetwork.InRoom) return true;
			Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" is not executed.");
			return false;
		}

		private void ExecuteRpc(string methodName, object[] parameters)
		{
			parameters ??= new object[0];
			bool found = false;
			foreach (var behaviour in GetComponents<MonoBehaviour>())
			{
				if (behaviour == null) continue;
				for (var type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
				{
					foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (method.Name != methodName || method.GetCustomAttribute<PunRPC>() == null) continue;
						// Only the argument count is compared, not the types, so a method ending
						// in a PhotonMessageInfo parameter never matches here; PUN checks the
						// argument types and passes that info as an extra last argument.
						if (method.GetParameters().Length != parameters.Length) continue;
						found = true;
						var result = method.Invoke(behaviour, parameters);
						if (result is IEnumerator routine) behaviour.StartCoroutine(routine);
					}
				}
			}
			if (!found)
				Debug.LogError("PhotonView with ID " + ViewID + " has no method \"" + methodName + "\" marked with the [PunRPC] attribute taking " + parameters.Length + " parameter(s).");
		}
	}
}
