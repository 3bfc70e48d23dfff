/*
 * Serializable snapshot of one room's objects, grouped in arrays by kind, that can be walked as
 * one sequence. The enumerator yields roomProps, horizRoomProps, objects, horizObjects, lights and
 * lifts in that order and skips null arrays. The deleted array is never enumerated, so FindObj
 * cannot match an entry from it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class RoomState: IEnumerable<RoomObject>
{
	public RoomObject[] roomProps; //Старые ручные Vertical Sprites
	public RoomObject[] horizRoomProps; //Старые ручные Horizontal Sprites
	public RoomObject[] objects;
	public RoomObject[] horizObjects;
	public RoomObject[] lights;
	public RoomObject[] lifts;
	public RoomObject[] deleted;

	public string name;

	/// <summary>
	/// Ищет объект в состоянии комнаты, идентичный объекту на входе
	/// </summary>
	/// <param name="roomObj"></param>
	/// <param name="matchingObj"></param>
	/// <returns></returns>
	public bool FindObj(RoomObject roomObj, out RoomObject matchingObj)
	{
		// The first match by IsSameObj wins, so the enumeration order decides which group's object
		// is returned when several match.
		foreach (var obj in this)
		{
			if (obj.IsSameObj(roomObj))
			{
				matchingObj = obj;
				return true;
			}
		}

		matchingObj = null;
		return false;
	}

	public IEnumerator<RoomObject> GetEnumerator()
	{
		if(roomProps != null)
		{
			foreach(var obj in roomProps)
			{
				yield return obj;
			}
		}

		if(horizRoomProps != null)
		{
			foreach(var obj in horizRoomProps)
			{
				yield return obj;
			}
		}
		
		if(objects != null)
		{
			foreach(var obj in objects)
			{
				yield return obj;
			}
		}

		if(horizObjects != null)
		{
			foreach(var obj in horizObjects)
			{
				yield return obj;
			}
		}

		if(lights != null)
		{
			foreach(var obj in lights)
			{
				yield return obj;
			}
		}
		
		if(lifts != null)
		{
			foreach(var obj in lifts)
			{
				yield return obj;
			}
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
