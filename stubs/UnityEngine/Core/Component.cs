// Stand-in for Unity's Component and Behaviour (UnityEngine): the owner GameObject, its Transform, component
// look-ups and messages; Behaviour's enabled flag (OnEnable/OnDisable when it changes on a live object).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        // lifecycle state (see Lifecycle)
        internal MessageSet m_Msgs;
        internal bool m_Awoken, m_Running, m_Started, m_InRunList, m_InStartList;
        internal Action m_Update, m_LateUpdate, m_FixedUpdate;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        public override string name
        {
            get => m_GameObject != null ? m_GameObject.name : base.name;
            set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
        }
        public string tag
        {
            get => m_GameObject.tag;
            set => m_GameObject.tag = value;
        }
        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);

        // own enabled flag; components that are not Behaviours are always enabled
        internal virtual bool EnabledSelf => true;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => m_GameObject.GetComponents(results);
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type) => m_GameObject.GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) => m_GameObject.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(List<T> results) => m_GameObject.GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => m_GameObject.GetComponentsInChildren(includeInactive, results);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => m_GameObject.GetComponentInParent<T>(includeInactive);
        public Component GetComponentInParent(Type type) => m_GameObject.GetComponentInParent(type, false);
        public T[] GetComponentsInParent<T>() => m_GameObject.GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => m_GameObject.GetComponentsInParent<T>(includeInactive);
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) => m_GameObject.GetComponentsInParent(includeInactive, results);

        public void SendMessage(string methodName) => m_GameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => m_GameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => m_GameObject.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => m_GameObject.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool m_EnabledSelf = true;
        internal override bool EnabledSelf => m_EnabledSelf;

        public bool enabled
        {
            get => m_EnabledSelf;
            set
            {
                if (m_EnabledSelf == value) return;
                m_EnabledSelf = value;
                if (m_Destroyed || m_GameObject == null || !m_Awoken || !m_GameObject.IsLive) return;
                if (value && !m_Running) Lifecycle.Enable(this);
                else if (!value && m_Running) Lifecycle.Disable(this);
            }
        }
        public bool isActiveAndEnabled => m_Running;
    }
}
