// Stand-in for Unity's SceneManagement (UnityEngine.SceneManagement): Scene, SceneManager, LoadSceneMode. Scenes are
// not files here: the start registers a builder per scene name (RegisterSceneBuilder) that creates its root objects.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData d) { m_Data = d; }

        public string name => m_Data?.name;
        public int buildIndex => m_Data?.buildIndex ?? -1;
        public GameObject[] GetRootGameObjects() => m_Data == null ? new GameObject[0] : m_Data.roots.ToArray();
    }

    public static class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> s_Builders = new List<KeyValuePair<string, Action>>();
        static readonly List<KeyValuePair<AsyncOperation, int>> s_Pending = new List<KeyValuePair<AsyncOperation, int>>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // stand-in only: the builder that creates the root objects of scene `name`; build index = registration order
        public static void RegisterSceneBuilder(string name, Action build)
        {
            for (int i = 0; i < s_Builders.Count; i++)
                if (s_Builders[i].Key == name) { s_Builders[i] = new KeyValuePair<string, Action>(name, build); return; }
            s_Builders.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static Scene GetActiveScene() => new Scene(SceneRegistry.ActiveSceneData);

        // Unity loads a scene at the start of the next frame, both for LoadScene and LoadSceneAsync
        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);
        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= s_Builders.Count)
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings");
            else Request(sceneBuildIndex);
        }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            int index = s_Builders.FindIndex(b => b.Key == sceneName);
            if (index >= 0) return Request(index);
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return null;
        }
        static AsyncOperation Request(int index)
        {
            var op = new AsyncOperation();
            s_Pending.Add(new KeyValuePair<AsyncOperation, int>(op, index));
            return op;
        }

        // frame loop: at the start of a frame, the loads requested before
        internal static void ProcessPending()
        {
            while (s_Pending.Count > 0)
            {
                var p = s_Pending[0];
                s_Pending.RemoveAt(0);
                LoadNow(p.Value);
                p.Key.Complete();
            }
        }

        // Single mode: every object not in DontDestroyOnLoad goes, then the builder fills the new active scene
        static void LoadNow(int buildIndex)
        {
            foreach (var old in SceneRegistry.Loaded.ToArray())
            {
                foreach (var go in old.roots.ToArray()) if (!go.m_Destroyed) Lifecycle.DestroyNow(go);
                old.isLoaded = false;
                SceneRegistry.Loaded.Remove(old);
            }
            var s = new SceneData { name = s_Builders[buildIndex].Key, buildIndex = buildIndex };
            SceneRegistry.Loaded.Add(s);
            SceneRegistry.ActiveSceneData = s;
            Messages.Run(s_Builders[buildIndex].Value);
            s.isLoaded = true;
            sceneLoaded?.Invoke(new Scene(s), LoadSceneMode.Single);
        }

        internal static void Reset() => s_Pending.Clear();
    }
}
