// Stand-in for Unity's LayoutRebuilder (UnityEngine.UI): a rebuild runs the layout groups (the stand-ins' layout
// controllers) in and below the root at once.
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            foreach (var group in layoutRoot.GetComponentsInChildren<LayoutGroup>()) group.SetLayout();
        }
    }
}
