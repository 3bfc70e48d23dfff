// Stand-in for Unity's GraphicRaycaster (UnityEngine.UI): hits the enabled raycast-target graphics of its canvas
// whose rect contains the pointer's screen position (screen-space mapping), skipping those under a CanvasGroup that
// does not block raycasts. A hit's depth is its draw order in the root canvas (hierarchy order, later on top).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var c = GetComponent<Canvas>();
            if (c == null || !c.isActiveAndEnabled) return;
            var root = c.transform;
            while (root.parent != null && root.parent.GetComponentInParent<Canvas>() != null) root = root.parent;
            var order = new Dictionary<Graphic, int>();
            Walk(root, order);
            var hits = new List<KeyValuePair<int, Graphic>>();
            foreach (var g in Graphic.s_Enabled)
            {
                if (g == null || !g.RaycastTarget || !g.IsActive() || g.canvas != c) continue;
                if (!g.HitBy(eventData.position)) continue;
                if (!CanvasGroup.Allows(g.gameObject, grp => grp.blocksRaycasts)) continue;
                hits.Add(new KeyValuePair<int, Graphic>(order.TryGetValue(g, out int d) ? d : 0, g));
            }
            hits.Sort((a, b) => b.Key.CompareTo(a.Key));
            foreach (var h in hits)
                resultAppendList.Add(new RaycastResult { gameObject = h.Value.gameObject, module = this, depth = h.Key, index = resultAppendList.Count });
        }

        static void Walk(Transform t, Dictionary<Graphic, int> order)
        {
            foreach (var g in t.GetComponents<Graphic>()) order[g] = order.Count;
            for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), order);
        }
    }
}
