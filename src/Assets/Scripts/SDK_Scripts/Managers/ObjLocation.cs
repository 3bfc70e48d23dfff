using System;

/// <summary>
/// Where a zone object is, as the PUN2 common events carry it: the object's guid and the number of its room.
/// </summary>
public struct ObjLocation
{
	public Guid guid;
	public int roomNumber;

	public ObjLocation(Guid guid, int roomNumber)
	{
		this.guid = guid;
		this.roomNumber = roomNumber;
	}

	public override string ToString()
	{
		return guid + " (room " + roomNumber + ")";
	}
}
