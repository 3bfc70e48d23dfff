// Stand-in for Unity's GameObject (UnityEngine): components, hierarchy active state, tags/layers, Find,
// SendMessage, scene membership.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_Dormant;          // prefab template or clone under construction: no messages, in no scene
        internal SceneData m_Scene;       // meaningful on root objects only
        internal int m_RootIndex = -1;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            Lifecycle.AttachTransform(this, (Transform)Lifecycle.CreateComponent(typeof(Transform)));
            SceneRegistry.AddRoot(this, SceneRegistry.ActiveSceneData);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool dormant, Type transformType)
        {
            this.name = name;
            m_Dormant = dormant;
            Lifecycle.AttachTransform(this, (Transform)Lifecycle.CreateComponent(transformType ?? typeof(Transform)));
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is kept here, unlike Unity, which logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get => m_Tag;
            // Any string is kept here, unlike Unity, which throws for a tag that is not defined in
            // the project's tag list.
            set => m_Tag = value ?? "Untagged";
        }
        public bool CompareTag(string tag) => m_Tag == tag;

        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }
        // live = takes part in the frame loop (active and not a template / clone under construction)
        internal bool IsLive => !m_Dormant && !m_Destroyed && activeInHierarchy;

        public void SetActive(bool value)
        {
            // A destroyed object is left as it is here, unlike Unity, which throws a
            // MissingReferenceException when a destroyed GameObject is used.
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool was = IsLive;
            m_ActiveSelf = value;
            bool now = IsLive;
            if (!was && now) Lifecycle.ActivateHierarchy(this);
            else if (was && !now) Lifecycle.DeactivateHierarchy(this, true);
        }

        internal void MoveToScene(SceneData s)
        {
            if (m_Scene == s || m_Transform.m_Parent != null || m_Dormant) return;
            SceneRegistry.RemoveRoot(this);
            SceneRegistry.AddRoot(this, s);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => Lifecycle.AddComponent(this, componentType, !m_Dormant);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            var list = m_Components;
            for (int i = 0; i < list.Count; i++) if (type.IsInstanceOfType(list[i])) return list[i];
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }

        public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }
        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in m_Components) if (c is T t) results.Add(t);
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !m_ActiveSelf) return null;   // as Unity: objects under an inactive parent are searched
            var c = GetComponent(type);
            if (c != null) return c;
            foreach (var ch in m_Transform.m_Children)
            {
                if (!includeInactive && !ch.m_GameObject.m_ActiveSelf) continue;
                c = ch.m_GameObject.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            CollectInChildren(includeInactive, results);   // as Unity: the object itself is searched even when inactive
        }
        void CollectInChildren<T>(bool includeInactive, List<T> results)
        {
            foreach (var c in m_Components) if (c is T t) results.Add(t);
            foreach (var ch in m_Transform.m_Children)
                if (includeInactive || ch.m_GameObject.m_ActiveSelf) ch.m_GameObject.CollectInChildren(includeInactive, results);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                var go = t.m_GameObject;
                if (!includeInactive && !go.activeInHierarchy) continue;
                var c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) { var l = new List<T>(); GetComponentsInParent(includeInactive, l); return l.ToArray(); }
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                var go = t.m_GameObject;
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (var c in go.m_Components) if (c is T x) results.Add(x);
            }
        }

        // ---- messages ----
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = Messages.Send(this, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        // ---- static find ----
        public static GameObject Find(string name) => SceneRegistry.FindByPath(name);
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
