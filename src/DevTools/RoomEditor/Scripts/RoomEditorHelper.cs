using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public static class RoomEditorHelper
{
    public static LineDir GetLineDir(Vector2 a, Vector2 b)
    {
        return (int) a.y == (int) b.y ? LineDir.Horizontal : LineDir.Vertical;
    }
}
