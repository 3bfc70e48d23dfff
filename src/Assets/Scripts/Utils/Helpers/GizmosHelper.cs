using System.Collections.Generic;
using UnityEngine;

// Marks points in the scene view while rooms are edited (e.g. the tiles a door overwrites)
public class GizmosHelper : MonoBehaviour
{
    private static GizmosHelper instance;

    public Color pointColor = Color.magenta;
    public float pointRadius = 0.1f;

    private readonly List<Vector3> points = new List<Vector3>();

    public static GizmosHelper Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<GizmosHelper>();
                if (instance == null)
                    instance = new GameObject("GizmosHelper").AddComponent<GizmosHelper>();
            }
            return instance;
        }
    }

    public IReadOnlyList<Vector3> Points => points;

    public void Clear()
    {
        points.Clear();
    }

    // The middles of the tiles, as the room's isometric view places them
    public void AddPointsMiddleIso(RoomCoord[] coords, RoomConfig conf)
    {
        if (coords == null || conf == null) return;
        foreach (RoomCoord c in coords)
            points.Add(conf.iPos(c.x + 0.5f, c.y + 0.5f));
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = pointColor;
        foreach (Vector3 p in points)
        {
            Gizmos.DrawLine(p + new Vector3(-pointRadius, 0f), p + new Vector3(pointRadius, 0f));
            Gizmos.DrawLine(p + new Vector3(0f, -pointRadius), p + new Vector3(0f, pointRadius));
        }
    }
}
