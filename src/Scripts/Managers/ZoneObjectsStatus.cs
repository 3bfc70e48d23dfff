using System.Collections.Generic;
using GamePlayEvents;

/// <summary>
/// Active state of the zone objects that exist in several copies of one prefab (traps): copies made from the
/// same prefab share one state, kept for the zone.
/// </summary>
public class ZoneObjectsStatus
{
    private readonly Dictionary<string, bool> statuses = new Dictionary<string, bool>();
    private readonly Dictionary<string, List<ICloneGameObject>> clones = new Dictionary<string, List<ICloneGameObject>>();

    /// <summary> The state of the object's prefab (defaultStatus the first time); the object joins its copies </summary>
    public bool GetStatus(ICloneGameObject obj, bool defaultStatus)
    {
        string hash = obj.getPrefabHash ?? string.Empty;
        List<ICloneGameObject> list;
        if (!clones.TryGetValue(hash, out list))
        {
            list = new List<ICloneGameObject>();
            clones[hash] = list;
        }
        if (!list.Contains(obj))
            list.Add(obj);

        bool status;
        if (!statuses.TryGetValue(hash, out status))
        {
            status = defaultStatus;
            statuses[hash] = status;
        }
        return status;
    }

    public void RemoveCloneObject(ICloneGameObject obj)
    {
        List<ICloneGameObject> list;
        if (clones.TryGetValue(obj.getPrefabHash ?? string.Empty, out list))
            list.Remove(obj);
    }
}
