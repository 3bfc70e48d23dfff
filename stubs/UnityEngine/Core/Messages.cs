// Stand-in for Unity's script message dispatch (UnityEngine, engine side): messages (Awake, Update, OnTriggerEnter...)
// are found by name on the component's type, any visibility, anywhere in its hierarchy; cached per type.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class MessageSet
    {
        static readonly ConcurrentDictionary<Type, MessageSet> s_Cache = new ConcurrentDictionary<Type, MessageSet>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        readonly Type m_Type;
        readonly ConcurrentDictionary<string, MethodInfo[]> m_ByName = new ConcurrentDictionary<string, MethodInfo[]>();
        public readonly MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy;
        public readonly bool HasFrame, NeedsStart;
        public readonly int Order;

        MessageSet(Type t)
        {
            m_Type = t;
            Awake = Find0("Awake"); OnEnable = Find0("OnEnable"); Start = Find0("Start");
            Update = Find0("Update"); LateUpdate = Find0("LateUpdate"); FixedUpdate = Find0("FixedUpdate");
            OnDisable = Find0("OnDisable"); OnDestroy = Find0("OnDestroy");
            HasFrame = Update != null || LateUpdate != null || FixedUpdate != null;
            NeedsStart = Start != null || HasFrame;
            Order = (t.GetCustomAttribute(typeof(DefaultExecutionOrder), true) as DefaultExecutionOrder)?.order ?? 0;
        }

        public static MessageSet Get(Type t) => s_Cache.GetOrAdd(t, x => new MessageSet(x));

        // all overloads of the most derived type that declares the name
        public MethodInfo[] Named(string name) => m_ByName.GetOrAdd(name, n =>
        {
            for (var t = m_Type; t != null && t != typeof(object); t = t.BaseType)
            {
                var found = new List<MethodInfo>();
                foreach (var m in t.GetMethods(Flags)) if (m.Name == n && !m.IsGenericMethodDefinition) found.Add(m);
                if (found.Count > 0) return found.ToArray();
            }
            return Array.Empty<MethodInfo>();
        });

        public MethodInfo Find0(string name)
        {
            foreach (var m in Named(name)) if (m.GetParameters().Length == 0) return m;
            return null;
        }

        // the overload that takes `arg` (or none)
        public MethodInfo FindFor(string name, object arg, out bool passArg)
        {
            MethodInfo none = null;
            foreach (var m in Named(name))
            {
                var ps = m.GetParameters();
                if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) { passArg = true; return m; }
                if (ps.Length == 0) none = m;
            }
            passArg = false;
            return none;
        }
    }

    internal static class Messages
    {
        public static Action MakeAction(object target, MethodInfo m)
        {
            if (m == null) return null;
            if (m.ReturnType == typeof(void)) return (Action)m.CreateDelegate(typeof(Action), target);
            return () => Call(target, m);
        }

        // calls a message, logging (not throwing) the game's exceptions as the engine does
        public static void Call(object target, MethodInfo m, object arg = null, bool passArg = false)
        {
            if (m == null) return;
            object r;
            try { r = m.Invoke(target, passArg ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return; }
            // Any message that returns IEnumerator is started as a coroutine here, including
            // Awake, which Unity does not run as a coroutine.
            if (r is IEnumerator ie && target is MonoBehaviour mb) mb.StartCoroutine(ie);
        }

        public static void Run(Action a)
        {
            if (a == null) return;
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // SendMessage: every component of the object that has the method (disabled ones too)
        public static bool Send(GameObject go, string name, object arg)
        {
            bool any = false;
            foreach (var c in go.m_Components.ToArray())
            {
                if (c.m_Msgs == null || c.m_Destroyed) continue;
                var m = c.m_Msgs.FindFor(name, arg, out bool pass);
                if (m == null) continue;
                any = true;
                Call(c, m, arg, pass);
            }
            return any;
        }
    }
}
