using System;
using Photon.Pun;
using UnityEngine;

/// <summary>
/// The network side of a player in a co-op game. On the owner's client it sends the player's input, state changes,
/// death, ghost mode and pets to the other clients through the player's PhotonView, and its position now and then;
/// on the other clients the copy of the player receives them.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class PlayerPUN2Manager : MonoBehaviourPun
{
	[Tooltip("Период отправки позиции игрока другим игрокам (сек)")]
	[SerializeField] private float adjustInterval = 0.2f;

	/// <summary> Input of the remote player </summary>
	public event Action<UnitStateInput> OnPUN2Input;

	/// <summary> Position of the remote player and how old it is (s) </summary>
	public event Action<Vector3, float> OnPUN2Coord;

	private UnitPlayer player;
	private UnitStateInput lastSentInput;
	private float nextAdjustTime;

	private void Awake()
	{
		player = GetComponent<UnitPlayer>();
	}

	private void Update()
	{
		if (!CanSend || Time.unscaledTime < nextAdjustTime)
			return;

		nextAdjustTime = Time.unscaledTime + adjustInterval;
		SendAdjustData();
	}

	private bool CanSend =>
		ZoneManager.IsMultiplayer && photonView != null && photonView.IsMine
		&& PUN2Controller.Instance != null && PUN2Controller.Instance.CanSendEvent;

	#region Send

	public void SendInput(UnitStateInput input)
	{
		if (input == null || !CanSend || input.IsSame(lastSentInput))
			return;

		lastSentInput = UnitStateInput.GetCopy(input);
		photonView.RPC(nameof(RpcInput), RpcTarget.Others, (object)input.ToObjs());
	}

	public void SendChangeState(string stateName)
	{
		if (!CanSend)
			return;

		photonView.RPC(nameof(RpcChangeState), RpcTarget.Others, stateName);
	}

	public void SendPlayerDie()
	{
		if (!CanSend)
			return;

		photonView.RPC(nameof(RpcPlayerDie), RpcTarget.Others);
	}

	public void SendStartStopGhostMode(bool start)
	{
		if (!CanSend)
			return;

		photonView.RPC(nameof(RpcGhostMode), RpcTarget.Others, start);
	}

	public void SendPetStateData(PetStateData data)
	{
		if (data == null || !CanSend)
			return;

		photonView.RPC(nameof(RpcPetState), RpcTarget.Others, (object)data.ToObjs());
	}

	public void SendPetDestinationData(string petGuid, Vector3 destPoint, double timeStamp)
	{
		if (!CanSend)
			return;

		photonView.RPC(nameof(RpcPetDestination), RpcTarget.Others, petGuid, destPoint, timeStamp);
	}

	/// <summary>
	/// Called on this client once it has made its copy of a remote player: asks the player's owner for its current
	/// position and state.
	/// </summary>
	public void SendOnRemotePlayerInstantiate(int viewId)
	{
		if (photonView == null || !PhotonNetwork.InRoom)
			return;

		if (photonView.ViewID != viewId)
			Debug.LogWarning("PUN2: remote player copy has view id " + photonView.ViewID + ", expected " + viewId);

		photonView.RPC(nameof(RpcRemotePlayerInstantiated), photonView.Owner, PhotonNetwork.LocalPlayer.ActorNumber);
	}

	private void SendAdjustData()
	{
		var data = new RemotePlayerAdjustData
		{
			roomNumber = player.currentRoom != null ? player.currentRoom.Number : -1,
			coord = transform.position,
			stateName = player.GetStateName(player.currentState),
			petSeed = player.petSeed,
			petGuid = string.Empty
		};

		UnitPet pet = FindPet(null);
		if (pet != null)
		{
			data.isPet = true;
			data.petGuid = pet.Guid ?? string.Empty;
			data.petCoord = pet.transform.position;
		}

		photonView.RPC(nameof(RpcAdjust), RpcTarget.Others, (object)data.ToObjs(), PhotonNetwork.Time);
	}

	#endregion

	#region Receive

	[PunRPC]
	private void RpcInput(object[] objs)
	{
		OnPUN2Input?.Invoke(UnitStateInput.FromObjs(objs));
	}

	[PunRPC]
	private void RpcChangeState(string stateName)
	{
		if (player != null && !player.IsControlledLocally)
			player.ChangeStateRemoteControlled(stateName);
	}

	[PunRPC]
	private void RpcPlayerDie()
	{
		if (player == null || player.IsControlledLocally)
			return;

		DebugHelper.Orange("PUN2: remote player " + photonView.ViewID + " died");
		if (player.currentRoom != null)
			player.currentRoom.RemovePlayer(player);
	}

	[PunRPC]
	private void RpcGhostMode(bool start)
	{
		var medium = player as MediumPC;
		if (medium == null || medium.IsControlledLocally || medium.IsInGhostMode == start)
			return;

		if (start)
			medium.StartGhostMode();
		else
			medium.StopGhostMode();
	}

	[PunRPC]
	private void RpcPetState(object[] objs)
	{
		PetStateData data = PetStateData.FromObjs(objs);
		UnitPet pet = FindPet(data.guid);
		if (pet != null)
			pet.ChangeStateRemotely(data);
	}

	[PunRPC]
	private void RpcPetDestination(string petGuid, Vector3 destPoint, double timeStamp)
	{
		UnitPet pet = FindPet(petGuid);
		if (pet != null)
			pet.SetDestPointRemotely(destPoint, timeStamp);
	}

	[PunRPC]
	private void RpcRemotePlayerInstantiated(int actorNumber)
	{
		if (!photonView.IsMine)
			return;

		DebugHelper.Orange("PUN2: player " + actorNumber + " has made a copy of the local player");
		if (CanSend)
		{
			SendChangeState(player.GetStateName(player.currentState));
			nextAdjustTime = Time.unscaledTime + adjustInterval;
			SendAdjustData();
		}
	}

	[PunRPC]
	private void RpcAdjust(object[] objs, double sentTime)
	{
		if (player == null || player.IsControlledLocally)
			return;

		RemotePlayerAdjustData data = RemotePlayerAdjustData.FromObjs(objs);
		float lag = Mathf.Max(0f, (float)(PhotonNetwork.Time - sentTime));

		OnPUN2Coord?.Invoke(data.coord, lag);

		if (player.petSeed != data.petSeed)
			player.SetPetRandomRemotely(data.petSeed);

		// A state change that did not get through
		if (!string.IsNullOrEmpty(data.stateName) && player.GetStateName(player.currentState) != data.stateName)
			player.ChangeStateRemoteControlled(data.stateName);

		if (data.isPet)
		{
			UnitPet pet = FindPet(data.petGuid);
			if (pet != null)
				pet.transform.position = data.petCoord;
		}
	}

	#endregion

	/// <summary> A pet of this player: the one with the guid, or any if guid is null </summary>
	private UnitPet FindPet(string guid)
	{
		foreach (UnitPet pet in FindObjectsOfType<UnitPet>())
		{
			if (pet.owner == player && (guid == null || pet.Guid == guid))
				return pet;
		}
		return null;
	}
}
