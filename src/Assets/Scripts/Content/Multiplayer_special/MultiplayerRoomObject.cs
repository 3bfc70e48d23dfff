/*
 * Serializable description of one object placed in a room: its prefab, position, scale, rotation,
 * name and property text, plus a GUID string that identifies it. Identity and change checks go
 * through GuidObj, which parses that string and caches the result in a non-serialized field.
 * GetCopy copies every serialized field and none of the NonSerialized ones, so the editor state
 * and the cached Guid start fresh on the copy.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;

[Serializable]
public class RoomObject
{
	public GameObject prefab;
	public Vector2 pos;
	public Vector3 localScale = Vector3.one;
	public Vector3 localRotation = Vector3.zero;
	public string prefabName;
	public string props;
	public bool addToMap;
	public bool noInnerAlign;
	public string guid;
	public RoomObjStateChange stateChange;

    [NonSerialized] private Guid guidObj;

	//for editor
	[NonSerialized] public bool toggledInEditor;
	[NonSerialized] public GameObject sceneObj;
	[NonSerialized] public string container;
    //==========

	public RoomObject GetCopy()
	{
		return new RoomObject
		{
			prefab = prefab,
			pos = pos,
			localScale = localScale,
			localRotation = localRotation,
			prefabName = prefabName,
			props = props,
			addToMap = addToMap,
			noInnerAlign = noInnerAlign,
			guid = guid,
			stateChange = stateChange,
		};
	}

	public string GetPrefabName()
	{
		if (!string.IsNullOrEmpty(prefabName))
		{
			return FilterPrefabName(prefabName);
		}
        
		return "(unknown)";
	}

	public static string FilterPrefabName(string s)
	{
		// Removes every space followed by a bracketed group; for example "Crate (1)" becomes
		// "Crate". The lazy match stops at the first closing bracket.
		return Regex.Replace(s, @" \(.*?\)", "");
	}

	public bool IsSameObj(RoomObject roomObj)
	{
		Guid guidObj1 = roomObj.GuidObj;
		Guid guidObj2 = GuidObj;
		// Objects whose GUID is empty or missing are never the same, not even when compared with
		// themselves.
		return guidObj2 != Guid.Empty && guidObj1 != Guid.Empty && guidObj2 == guidObj1;
	}

	public bool IsChanged(RoomObject r)
	{
		// A GUID or prefab mismatch is reported as unchanged, with a warning, rather than as a
		// change.
		if (r.GuidObj != GuidObj)
		{
			Debug.LogWarning("Guids do not match for objects " + r.GetPrefabName() + " and " + GetPrefabName());
			return false;
		}
			
		if (r.prefab != prefab)
		{
			Debug.LogWarning("Prefabs do not match for objects " + r.GetPrefabName() + " and " + GetPrefabName());
			return false;
		}
			
		// Only position, rotation and scale are compared; props, names and flags do not count.
		return r.pos != pos || (r.localRotation != localRotation || r.localScale != localScale);
	}

	public Guid GuidObj
	{
		get
		{
			// Guid.Empty also serves as the "not parsed yet" marker, so an empty or missing guid
			// string is checked again on every access.
			if (guidObj == Guid.Empty)
			{
				guidObj = DeserializeGuid(guid);
			}
				
			return guidObj;
		}
	}

	private Guid DeserializeGuid(string guidString)
	{
		if (string.IsNullOrEmpty(guidString))
		{
			return Guid.Empty;
		}
			
		// new Guid throws a FormatException for a string that is not in GUID format.
		return new Guid(guid);
	}
}
