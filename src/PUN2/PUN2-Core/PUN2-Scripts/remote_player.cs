/*
 * Converts a remote player's room, position, state and pet details to and from a positional object
 * array, which FromObjs reads back in the order ToObjs writes it.
 */
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

/// <summary>
/// Data transfer object for sending information about remote player position
/// </summary>
public struct RemotePlayerAdjustData
{
	public int roomNumber;
	public Vector3 coord;
	public string stateName;
	public int petSeed;

	public bool isPet;
	public string petGuid;
	public Vector3 petCoord;

	public object[] ToObjs()
	{
		// petSeed is written at both index 3 and index 7, so the array has eight entries, and
		// FromObjs keeps the value from index 7.
		return new object[] { roomNumber, coord, stateName, petSeed, isPet, petGuid, petCoord, petSeed };
	}

	public static RemotePlayerAdjustData FromObjs(object[] objs)
	{
		RemotePlayerAdjustData q = default(RemotePlayerAdjustData);
		int i = 0;
		q.roomNumber = (int)objs[i++];
		q.coord = (Vector3)objs[i++];
		q.stateName = (string)objs[i++];
		q.petSeed = (int)objs[i++];

		q.isPet = (bool)objs[i++];
		q.petGuid = (string)objs[i++];
		q.petCoord = (Vector3)objs[i++];
		q.petSeed = (int)objs[i++];
		return q;
	}
}
