// Stand-in for Unity's RectTransformUtility (UnityEngine): screen-space overlay mapping, where a screen point is the
// UI world point (see Canvas); the point is taken into the rect's local space through its transform. The camera
// argument is not used (the game passes null).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            var world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        internal static bool ContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local);
            return rect.rect.Contains(local);
        }
    }
}
