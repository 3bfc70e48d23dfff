// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityEvent<T..>, UnityAction<..>): runtime listeners held in
// order and called by Invoke, after the persistent (inspector) calls that prefab JSON wires (m_PersistentCalls). As in
// Unity, runtime listeners are not copied by Instantiate (a delegate field is not copied); persistent calls are.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        // the listeners in the order added (a delegate is immutable, so an Invoke in progress is not disturbed)
        [NonSerialized] protected Delegate m_Calls;
        [SerializeField] PersistentCallGroup m_PersistentCalls = new PersistentCallGroup();

        // the inspector's calls: a method found by name on the target, with the event's arguments (mode 0) or none
        // (1) or the one stored argument (2 Object, 3 Int, 4 Float, 5 String, 6 Bool)
        protected void InvokePersistent(params object[] args)
        {
            if (m_PersistentCalls?.m_Calls == null) return;
            foreach (var c in m_PersistentCalls.m_Calls.ToArray())
            {
                // No call state is stored or checked in this stub, so every listed call runs,
                // unlike Unity, which skips a call whose state is Off.
                if (c.m_Target == null || string.IsNullOrEmpty(c.m_MethodName)) continue;
                var a = c.m_Arguments ?? new ArgumentCache();
                object[] pass = c.m_Mode switch
                {
                    0 => args, 1 => Array.Empty<object>(), 2 => new object[] { a.m_ObjectArgument }, 3 => new object[] { a.m_IntArgument },
                    4 => new object[] { a.m_FloatArgument }, 5 => new object[] { a.m_StringArgument }, _ => new object[] { a.m_BoolArgument }
                };
                // The method is picked by name and argument count alone, searching from the
                // target's own type up through its base types, unlike Unity, which also matches
                // the parameter types.
                MethodInfo m = null;
                for (var t = c.m_Target.GetType(); t != null && m == null; t = t.BaseType)
                    foreach (var x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (x.Name == c.m_MethodName && x.GetParameters().Length == pass.Length) { m = x; break; }
                if (m == null) { Debug.LogError("UnityEvent: no method " + c.m_MethodName + " on " + c.m_Target); continue; }
                try { m.Invoke(c.m_Target, pass); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        protected void AddCall(Delegate call) => m_Calls = Delegate.Combine(m_Calls, call);
        protected void RemoveCall(Delegate call) => m_Calls = Delegate.RemoveAll(m_Calls, call);
        public void RemoveAllListeners() => m_Calls = null;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() { InvokePersistent(); ((UnityAction)m_Calls)?.Invoke(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) { InvokePersistent(arg0); ((UnityAction<T0>)m_Calls)?.Invoke(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(arg0, arg1); ((UnityAction<T0, T1>)m_Calls)?.Invoke(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokePersistent(arg0, arg1, arg2); ((UnityAction<T0, T1, T2>)m_Calls)?.Invoke(arg0, arg1, arg2); }
    }

    [Serializable]
    public class PersistentCallGroup
    {
        [SerializeField] internal List<PersistentCall> m_Calls = new List<PersistentCall>();
    }

    [Serializable]
    public class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal int m_Mode = 1;
        [SerializeField] internal ArgumentCache m_Arguments = new ArgumentCache();
    }

    [Serializable]
    public class ArgumentCache
    {
        [SerializeField] internal Object m_ObjectArgument;
        [SerializeField] internal int m_IntArgument;
        [SerializeField] internal float m_FloatArgument;
        [SerializeField] internal string m_StringArgument;
        [SerializeField] internal bool m_BoolArgument;
    }
}
