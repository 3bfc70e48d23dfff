/*
 * Holds an object's GUID both as a serialized string and as a runtime Guid that is not serialized.
 * guidObj has no loaded value until SetGuid or AssignNewGuid sets it. A null or empty string
 * passed to SetGuid makes a new GUID instead.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class RoomObjectGuid : MonoBehaviour
{
    [Tooltip("GUID объекта в виде строки")]
    public string guid;
    
    [NonSerialized]
    public Guid guidObj;

    [Tooltip("Хранит признак: объект добавляется в карту тайлов")]
    public bool addToMap;
    
    public void SetGuid(string guidStr)
    {
        if (string.IsNullOrEmpty(guidStr))
        {
            AssignNewGuid();
        }
        else
        {
            guid = guidStr;
            // Guid parsing throws a FormatException when the string is not in a GUID format.
            guidObj = new Guid(guidStr);
        }
    }

    public string AssignNewGuid()
    {
        guidObj = Guid.NewGuid();
        guid = guidObj.ToString();
        return guid;
    }
}
