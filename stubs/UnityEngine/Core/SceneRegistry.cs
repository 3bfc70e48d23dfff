// Stand-in for Unity's scene object registry (UnityEngine, engine side): loaded scenes and their root objects,
// the DontDestroyOnLoad scene, and the look-ups behind GameObject.Find / FindObjectsOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        static int s_NextHandle;
        public readonly int handle = ++s_NextHandle;
        public string name = "";
        public int buildIndex = -1;
        public bool isLoaded;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    internal static class SceneRegistry
    {
        internal static readonly List<SceneData> Loaded = new List<SceneData>();   // without the DontDestroyOnLoad scene
        internal static SceneData DontDestroyScene;
        internal static SceneData ActiveSceneData;

        static SceneRegistry() => Init();

        static void Init()
        {
            Loaded.Clear();
            ActiveSceneData = new SceneData { isLoaded = true };
            Loaded.Add(ActiveSceneData);
            DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
        }

        internal static void Reset()
        {
            foreach (var s in AllScenes())
                foreach (var go in s.roots.ToArray()) if (!go.m_Destroyed) Lifecycle.DestroyNow(go);
            Init();
        }

        internal static IEnumerable<SceneData> AllScenes()
        {
            foreach (var s in Loaded.ToArray()) yield return s;
            yield return DontDestroyScene;
        }

        internal static void AddRoot(GameObject go, SceneData s)
        {
            go.m_Scene = s;
            go.m_RootIndex = s.roots.Count;
            s.roots.Add(go);
        }
        internal static void RemoveRoot(GameObject go)
        {
            var s = go.m_Scene;
            int i = go.m_RootIndex;
            if (s != null && i >= 0 && i < s.roots.Count && s.roots[i] == (object)go)
            {
                // Removal moves the last root into the freed slot, so the order returned by
                // GetRootGameObjects changes after a root leaves; Unity keeps roots in hierarchy
                // order.
                var last = s.roots[s.roots.Count - 1];
                s.roots[i] = last; last.m_RootIndex = i;
                s.roots.RemoveAt(s.roots.Count - 1);
            }
            go.m_RootIndex = -1;
        }

        // ---- look-ups ----
        internal static IEnumerable<GameObject> AllLiveObjects()
        {
            var r = new List<GameObject>();
            foreach (var s in AllScenes()) foreach (var go in s.roots) Collect(go, false, r);
            return r;
        }
        static void Collect(GameObject go, bool includeInactive, List<GameObject> r)
        {
            if (!includeInactive && !go.m_ActiveSelf) return;
            r.Add(go);
            foreach (var ch in go.m_Transform.m_Children) Collect(ch.m_GameObject, includeInactive, r);
        }

        internal static List<Object> FindAll(Type type, bool includeInactive, bool firstOnly)
        {
            var r = new List<Object>();
            var objs = new List<GameObject>();
            foreach (var s in AllScenes()) foreach (var go in s.roots) Collect(go, includeInactive, objs);
            bool wantGo = type.IsAssignableFrom(typeof(GameObject));
            foreach (var go in objs)
            {
                if (wantGo) { r.Add(go); if (firstOnly) return r; continue; }
                foreach (var c in go.m_Components)
                    if (type.IsInstanceOfType(c)) { r.Add(c); if (firstOnly) return r; }
            }
            return r;
        }

        internal static GameObject FindByPath(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var s in AllScenes())
                foreach (var root in s.roots)
                {
                    if (!root.m_ActiveSelf) continue;
                    var found = rooted ? MatchPath(root, parts, 0) : Search(root, parts);
                    if (found != null) return found;
                }
            return null;
        }
        static GameObject Search(GameObject go, string[] parts)
        {
            var m = MatchPath(go, parts, 0);
            if (m != null) return m;
            foreach (var ch in go.m_Transform.m_Children)
                if (ch.m_GameObject.m_ActiveSelf) { m = Search(ch.m_GameObject, parts); if (m != null) return m; }
            return null;
        }
        static GameObject MatchPath(GameObject go, string[] parts, int i)
        {
            if (go.name != parts[i]) return null;
            if (i == parts.Length - 1) return go;
            foreach (var ch in go.m_Transform.m_Children)
                if (ch.m_GameObject.m_ActiveSelf) { var m = MatchPath(ch.m_GameObject, parts, i + 1); if (m != null) return m; }
            return null;
        }
    }
}
