// Stand-in for Unity's CanvasGroup (UnityEngine): alpha, interactable and blocksRaycasts held as data; Selectable and
// the GraphicRaycaster consult them (through the parents, up to a group that ignores its parents).
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;

        // whether every enabled group on `go` and above it lets the check through
        internal static bool Allows(GameObject go, System.Func<CanvasGroup, bool> check)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!check(g)) return false;
                }
            }
            return true;
        }
    }
}
