/*
 * Serializable mission record pairing a zone list, set by the constructor, with zone save data
 * that stays null until assigned.
 */
using System;
using Random = UnityEngine.Random;

[Serializable]
public class PlayerProfileMission
{
	public ZoneList zoneList;
	public ZoneSaveData zoneSaveData;

	public PlayerProfileMission(ZoneList zoneList)
	{
		this.zoneList = zoneList;
	}
}
