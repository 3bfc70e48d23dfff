using System.Collections.Generic;
using UnityEngine;

/// <summary> The door areas of the room being edited, with the undo history of their changes </summary>
public class DoorList : ScriptableObject
{
    private const int MaxUndoSteps = 50;

    public List<DoorArea> doors = new List<DoorArea>();

    private readonly List<List<DoorArea>> undoSteps = new List<List<DoorArea>>();

    private static DoorList instance;

    public static DoorList Instance
    {
        get
        {
            if (instance == null)
                instance = CreateInstance<DoorList>();
            return instance;
        }
    }

    /// <summary> Keeps a copy of the doors as they are now, to go back to </summary>
    public void SaveForUndo()
    {
        var copy = new List<DoorArea>(doors.Count);
        foreach (DoorArea d in doors)
            copy.Add(d.GetCopy());
        undoSteps.Add(copy);
        if (undoSteps.Count > MaxUndoSteps)
            undoSteps.RemoveAt(0);
    }
}
