using UnityEngine;

// Snapping to the pixel grid of the game's art (100 pixels per unit, as the camera's orthographic size assumes)
public static class PixelHelper
{
    public const float pixelsPerUnit = 100f;
    public const float pixelSizeOfUnit = 1f / pixelsPerUnit;

    public static float SnapToPixel(float v)
    {
        return Mathf.Round(v * pixelsPerUnit) / pixelsPerUnit;
    }

    // x and y on the pixel grid, z kept
    public static Vector3 SnapToPixel(this Vector3 v)
    {
        return new Vector3(SnapToPixel(v.x), SnapToPixel(v.y), v.z);
    }

    // x and y on the pixel grid, z dropped
    public static Vector2 SnapToPixel2D(Vector2 v)
    {
        return new Vector2(SnapToPixel(v.x), SnapToPixel(v.y));
    }

    // Puts every child of the object (at any depth) on the pixel grid of the screen
    public static void PositionChildrenPixelPerfect(this GameObject go)
    {
        if (go == null) return;
        foreach (Transform child in go.GetComponentsInChildren<Transform>(true))
        {
            if (child == go.transform) continue;
            child.position = child.position.SnapToPixel();
        }
    }
}
