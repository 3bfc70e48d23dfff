// Stand-in for Unity's object lifecycle (UnityEngine, engine side): AddComponent, Awake/OnEnable/Start/OnDisable/
// OnDestroy in the engine's order, the lists of running behaviours the frame loop ticks, and the destroy queue.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        internal static readonly List<Component> RunList = new List<Component>();
        static bool s_RunDirty;
        static readonly List<Component> s_StartList = new List<Component>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> s_TimedDestroy = new List<KeyValuePair<Object, float>>();

        internal static Component CreateComponent(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            Bind(c);
            return c;
        }
        internal static void Bind(Component c)
        {
            var ms = MessageSet.Get(c.GetType());
            c.m_Msgs = ms;
            if (ms.HasFrame)
            {
                c.m_Update = Messages.MakeAction(c, ms.Update);
                c.m_LateUpdate = Messages.MakeAction(c, ms.LateUpdate);
                c.m_FixedUpdate = Messages.MakeAction(c, ms.FixedUpdate);
            }
        }

        internal static void AttachTransform(GameObject go, Transform t)
        {
            t.m_GameObject = go;
            go.m_Transform = t;
            if (go.m_Components.Count > 0 && go.m_Components[0] is Transform) go.m_Components[0] = t;
            else go.m_Components.Insert(0, t);
        }

        internal static Component AddComponent(GameObject go, Type type, bool fillNulls)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: " + type + " is not a component type");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                var old = go.m_Transform;
                if (type.IsInstanceOfType(old)) return old;
                var nt = (Transform)CreateComponent(type);
                old.CopyInto(nt);
                AttachTransform(go, nt);
                old.m_Destroyed = true;
                if (go.IsLive) Enliven(nt);
                return nt;
            }
            // Only the first type named by each RequireComponent is added here, while Unity's
            // RequireComponent can name up to three types and adds each one that is missing.
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && go.GetComponent(rc.m_Type0) == null) AddComponent(go, rc.m_Type0, fillNulls);
            var c = CreateComponent(type);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (fillNulls) FieldRules.FillNulls(c);
            if (go.IsLive) Enliven(c);
            return c;
        }

        // Awake (once) then OnEnable when the component is on a live object
        internal static void Enliven(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Messages.Call(c, c.m_Msgs.Awake);
            }
            if (!c.m_Destroyed && !c.m_Running && c.EnabledSelf && c.m_GameObject.IsLive) Enable(c);
        }

        internal static void Enable(Component c)
        {
            c.m_Running = true;
            var ms = c.m_Msgs;
            if (ms.HasFrame && !c.m_InRunList)
            {
                c.m_InRunList = true;
                int at = RunList.Count;
                while (at > 0 && RunList[at - 1].m_Msgs.Order > ms.Order) at--;
                RunList.Insert(at, c);
            }
            if (!c.m_Started)
            {
                if (!ms.NeedsStart) c.m_Started = true;
                else if (!c.m_InStartList) { c.m_InStartList = true; s_StartList.Add(c); }
            }
            Messages.Call(c, ms.OnEnable);
        }

        internal static void Disable(Component c)
        {
            c.m_Running = false;
            s_RunDirty = true;
            Messages.Call(c, c.m_Msgs.OnDisable);
        }

        internal static void ActivateHierarchy(GameObject go)
        {
            if (!go.IsLive) return;
            foreach (var c in go.m_Components.ToArray())
                if (!c.m_Destroyed && c.m_GameObject == go && go.IsLive) Enliven(c);
            foreach (var ch in go.m_Transform.m_Children.ToArray())
                if (ch.m_GameObject.m_ActiveSelf && ch.m_Parent == go.m_Transform) ActivateHierarchy(ch.m_GameObject);
        }

        // the object (and its active children) stopped being live: OnDisable, coroutines stop
        internal static void DeactivateHierarchy(GameObject go, bool root)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (c.m_Running) Disable(c);
                if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            }
            foreach (var ch in go.m_Transform.m_Children.ToArray())
                if (ch.m_GameObject.m_ActiveSelf) DeactivateHierarchy(ch.m_GameObject, false);
        }

        // ---- frame phases ----
        internal static void RunStarts()
        {
            while (s_StartList.Count > 0)
            {
                var batch = s_StartList.ToArray();
                s_StartList.Clear();
                foreach (var c in batch)
                {
                    c.m_InStartList = false;
                    if (c.m_Destroyed || c.m_Started || !c.m_Running || c.m_DestroyPending || c.m_GameObject.m_DestroyPending) continue;
                    c.m_Started = true;
                    Messages.Call(c, c.m_Msgs.Start);
                }
            }
        }

        static void Compact()
        {
            if (!s_RunDirty) return;
            s_RunDirty = false;
            RunList.RemoveAll(c =>
            {
                if (c.m_Running && !c.m_Destroyed) return false;
                c.m_InRunList = false;
                return true;
            });
        }

        internal static void RunUpdate() { Compact(); int n = RunList.Count; for (int i = 0; i < n; i++) { var c = RunList[i]; if (c.m_Running && c.m_Started && c.m_Update != null) Messages.Run(c.m_Update); } }
        internal static void RunLateUpdate() { Compact(); int n = RunList.Count; for (int i = 0; i < n; i++) { var c = RunList[i]; if (c.m_Running && c.m_Started && c.m_LateUpdate != null) Messages.Run(c.m_LateUpdate); } }
        internal static void RunFixedUpdate() { Compact(); int n = RunList.Count; for (int i = 0; i < n; i++) { var c = RunList[i]; if (c.m_Running && c.m_Started && c.m_FixedUpdate != null) Messages.Run(c.m_FixedUpdate); } }

        // messages sent to every live component (OnApplicationQuit, OnApplicationFocus...)
        internal static void BroadcastAll(string name, object arg)
        {
            foreach (var go in SceneRegistry.AllLiveObjects()) Messages.Send(go, name, arg);
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object o, float t)
        {
            if (t > 0f) s_TimedDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + t));
            else { s_DestroyQueue.Add(o); o.m_DestroyPending = true; }
        }

        internal static void FlushDestroyQueue()
        {
            for (int i = s_TimedDestroy.Count - 1; i >= 0; i--)
                if (s_TimedDestroy[i].Value <= Time.time) { s_DestroyQueue.Add(s_TimedDestroy[i].Key); s_TimedDestroy.RemoveAt(i); }
            while (s_DestroyQueue.Count > 0)
            {
                var batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (var o in batch) if (!Object.IsNull(o)) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            switch (o)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform t: Debug.LogError("Destroying the transform component is not allowed (" + t.name + ")"); break;
                case Component c: DestroyComponent(c); break;
                case ScriptableObject so:
                    var ms = MessageSet.Get(so.GetType());
                    Messages.Call(so, ms.OnDisable);
                    Messages.Call(so, ms.OnDestroy);
                    so.m_Destroyed = true;
                    break;
                default: o.m_Destroyed = true; break;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Running) Disable(c);
            if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            if (c.m_Awoken) Messages.Call(c, c.m_Msgs.OnDestroy);
            c.m_GameObject?.m_Components.Remove(c);
            c.m_Destroyed = true;
            s_RunDirty = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            if (go.IsLive) DeactivateHierarchy(go, true);
            CallOnDestroy(go);
            var t = go.m_Transform;
            if (t.m_Parent != null) { t.m_Parent.m_Children.Remove(t); t.m_Parent = null; }
            else SceneRegistry.RemoveRoot(go);
            MarkDestroyed(go);
            s_RunDirty = true;
        }
        static void CallOnDestroy(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                if (c.m_Awoken && !c.m_Destroyed) { c.m_Awoken = false; Messages.Call(c, c.m_Msgs.OnDestroy); }
            }
            foreach (var ch in go.m_Transform.m_Children.ToArray()) CallOnDestroy(ch.m_GameObject);
        }
        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (var c in go.m_Components) { c.m_Destroyed = true; c.m_Running = false; }
            foreach (var ch in go.m_Transform.m_Children) MarkDestroyed(ch.m_GameObject);
        }

        internal static void Reset()
        {
            s_DestroyQueue.Clear(); s_TimedDestroy.Clear();
            s_StartList.Clear();
            foreach (var c in RunList) c.m_InRunList = false;
            RunList.Clear();
            s_RunDirty = false;
        }
    }
}
