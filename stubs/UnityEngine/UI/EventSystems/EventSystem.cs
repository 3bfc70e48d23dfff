// Stand-in for Unity's EventSystem (UnityEngine.EventSystems): the current selection (SetSelectedGameObject sends
// IDeselectHandler to the old object and ISelectHandler to the new one) and RaycastAll over every enabled raycaster,
// topmost hit (drawn last) first. Once a frame (Update) it runs Process on the first enabled input module on its
// object. Nothing polls the mouse: the start and tests send pointer events with ExecuteEvents.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        GameObject m_CurrentSelected;
        bool m_SelectionGuard;

        public static EventSystem current => s_Systems.Count > 0 ? s_Systems[0] : null;

        public GameObject currentSelectedGameObject => m_CurrentSelected;
        public bool alreadySelecting => m_SelectionGuard;

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected) return;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally { m_SelectionGuard = false; }
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var module in BaseRaycaster.s_Raycasters.ToArray())
                if (module != null && module.IsActive()) module.Raycast(eventData, raycastResults);
            raycastResults.Sort(CompareHits);
        }

        static int CompareHits(RaycastResult a, RaycastResult b) =>
            a.depth != b.depth ? b.depth.CompareTo(a.depth) : a.index.CompareTo(b.index);

        void Update()
        {
            if (current != this) return;
            foreach (var m in GetComponents<BaseInputModule>())
                if (m.IsActive()) { m.Process(); break; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Systems.Add(this);
        }

        protected override void OnDisable()
        {
            s_Systems.Remove(this);
            base.OnDisable();
        }
    }
}
