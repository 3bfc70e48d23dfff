// Stand-in for Unity's LayoutRebuilder (UnityEngine.UI): no layout groups or fitters are stood in (the game's code
// positions its elements itself), so a rebuild has no layout controller to run and leaves the rects as they are.
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
