// Stand-in for Unity's Resources (UnityEngine): loads the game's data from the JSON files under Resources next to
// the assemblies (see ../shared/DESIGN.md): ScriptableObjects, prefabs (kept as inactive templates in no
// scene); art with no file is a blank placeholder of the asked type. Assets are cached per path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static Dictionary<string, string> s_Index;          // lower-case path without extension -> .json file
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
        static readonly Dictionary<(string, Type), Object> s_Placeholders = new Dictionary<(string, Type), Object>();

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        static Dictionary<string, string> Index
        {
            get
            {
                if (s_Index != null) return s_Index;
                s_Index = new Dictionary<string, string>();
                if (Directory.Exists(Root))
                    foreach (var f in Directory.EnumerateFiles(Root, "*.json", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal))
                    {
                        var rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
                        s_Index[rel.Substring(0, rel.Length - 5).ToLowerInvariant()] = f;
                    }
                return s_Index;
            }
        }

        static string Key(string path) => (path ?? "").Replace('\\', '/').Trim('/').ToLowerInvariant();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance ?? typeof(Object);
            var key = Key(path);
            if (Index.TryGetValue(key, out var json))
            {
                var asset = LoadJson(key, json);
                if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                if (type.IsInstanceOfType(asset)) return asset;
                return null;
            }
            // For an art type with no JSON file, this stub returns a blank placeholder. The
            // placeholder is named after the last path segment and cached per path and type, so
            // repeated loads return the same object. Unity's Load returns null for a path it
            // cannot find.
            if (IsArtType(type))
            {
                if (!s_Placeholders.TryGetValue((key, type), out var ph))
                {
                    ph = (Object)FieldRules.NewInstance(type);
                    ph.name = LastSegment(path);
                    s_Placeholders[(key, type)] = ph;
                }
                return ph;
            }
            return null;
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var prefix = Key(path);
            var r = new List<Object>();
            foreach (var kv in Index)
            {
                if (prefix.Length > 0 && kv.Key != prefix && !kv.Key.StartsWith(prefix + "/", StringComparison.Ordinal)) continue;
                var o = Load(kv.Key, systemTypeInstance);
                if (o != null && !r.Contains(o)) r.Add(o);
            }
            return r.ToArray();
        }

        public static ResourceRequest LoadAsync(string path)
        {
            // The asset is loaded synchronously here, and only the request's completion waits for
            // the next frame, whereas Unity loads the asset in the background.
            var req = new ResourceRequest(Load(path));
            EngineLoop.CompleteNextFrame(req);
            return req;
        }

        // the next Load of this asset's path reads it again
        public static void UnloadAsset(Object assetToUnload)
        {
            // This stub only drops the cache entry, so a later Load builds a new object while the
            // old one stays usable. It also accepts prefabs, which Unity rejects in UnloadAsset
            // because it only takes individual assets and not GameObjects or components.
            foreach (var k in s_Assets.Where(kv => kv.Value == (object)assetToUnload).Select(kv => kv.Key).ToList()) s_Assets.Remove(k);
        }

        // every loaded object of the type: scene objects (inactive ones too), loaded assets and prefab contents
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var r = new List<T>();
            foreach (var o in SceneRegistry.FindAll(typeof(T), true, false)) r.Add((T)o);
            foreach (var a in s_Assets.Values.Concat(s_Placeholders.Values))
            {
                if (a is GameObject go)
                {
                    if (go.m_Destroyed) continue;
                    if (typeof(T) == typeof(GameObject)) r.Add((T)(Object)go);
                    else r.AddRange(go.GetComponentsInChildren<T>(true));
                }
                else if (a is T t && !a.m_Destroyed) r.Add(t);
            }
            return r.ToArray();
        }

        internal static void Reset()
        {
            s_Index = null;
            s_Assets.Clear(); s_Placeholders.Clear();
        }

        // art and other engine asset types the data has no file for
        static bool IsArtType(Type t) =>
            typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && FieldRules.IsStubType(t)
            && t != typeof(Object) && t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t);

        static string LastSegment(string path)
        {
            var p = (path ?? "").Replace('\\', '/').TrimEnd('/');
            return p.Substring(p.LastIndexOf('/') + 1);
        }

        static Object LoadJson(string key, string file)
        {
            if (s_Assets.TryGetValue(key, out var cached)) return cached;
            using var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            var root = doc.RootElement;
            string assetName = Path.GetFileNameWithoutExtension(file);
            Type type = null;
            if (root.TryGetProperty("$type", out var tn))
            {
                type = TypeFinder.Find(tn.GetString(), typeof(Object));
                if (type == null) { Debug.LogError("Resources: unknown type '" + tn.GetString() + "' in " + file); return null; }
            }
            if (type == null || type == typeof(GameObject))
            {
                var go = PrefabReader.Build(root, assetName, o => s_Assets[key] = o);
                return go;
            }
            var asset = (Object)FieldRules.NewInstance(type);
            asset.name = assetName;
            s_Assets[key] = asset;                  // before reading: assets may refer to each other
            JsonData.ReadInto(asset, root, new JsonReadContext { Lenient = true, ResolveObjects = true });
            FieldRules.FillNulls(asset);
            if (asset is ScriptableObject so) so.Enliven();
            return asset;
        }
    }

    // Stand-in for Unity's ResourceRequest (UnityEngine): the asset of a LoadAsync, done on the next frame.
    public class ResourceRequest : AsyncOperation
    {
        readonly Object m_Asset;
        internal ResourceRequest(Object asset) { m_Asset = asset; }
        public Object asset => m_Asset;
    }

    // builds a prefab template (inactive hierarchy in no scene) from its JSON description
    internal static class PrefabReader
    {
        internal static GameObject Build(JsonElement root, string assetName, Action<GameObject> register)
        {
            var pairs = new List<KeyValuePair<Component, JsonElement>>();
            var go = BuildNode(root, null, assetName, pairs);
            register(go);
            var ctx = new JsonReadContext { Lenient = true, ResolveObjects = true, PrefabRoot = go };
            foreach (var p in pairs)
            {
                JsonData.ReadInto(p.Key, p.Value, ctx);
                FieldRules.FillNulls(p.Key);
            }
            return go;
        }

        static GameObject BuildNode(JsonElement el, Transform parent, string fallbackName, List<KeyValuePair<Component, JsonElement>> pairs)
        {
            string name = el.TryGetProperty("name", out var n) ? n.GetString() : fallbackName;
            Type trType = typeof(Transform);
            bool hasComps = el.TryGetProperty("components", out var comps) && comps.ValueKind == JsonValueKind.Array;
            if (hasComps)
                foreach (var c in comps.EnumerateArray())
                {
                    var t = c.TryGetProperty("$type", out var tn) ? TypeFinder.Find(tn.GetString(), typeof(Transform)) : null;
                    if (t != null) trType = t;
                }
            var go = new GameObject(name, true, trType);
            if (el.TryGetProperty("active", out var a) && a.ValueKind == JsonValueKind.False) go.m_ActiveSelf = false;
            if (el.TryGetProperty("layer", out var l) && l.ValueKind == JsonValueKind.Number) go.layer = l.GetInt32();
            if (el.TryGetProperty("tag", out var tg) && tg.ValueKind == JsonValueKind.String) go.tag = tg.GetString();
            if (parent != null) parent.AttachChildRaw(go.transform);
            var ctx = new JsonReadContext { Lenient = true };
            var tr = go.transform;
            if (el.TryGetProperty("localPosition", out var lp)) tr.localPosition = (Vector3)JsonData.ReadValue(lp, typeof(Vector3), null, ctx, out _);
            if (el.TryGetProperty("position", out var wp)) tr.position = (Vector3)JsonData.ReadValue(wp, typeof(Vector3), null, ctx, out _);
            if (el.TryGetProperty("localEulerAngles", out var le)) tr.localEulerAngles = (Vector3)JsonData.ReadValue(le, typeof(Vector3), null, ctx, out _);
            if (el.TryGetProperty("localRotation", out var lr)) tr.localRotation = (Quaternion)JsonData.ReadValue(lr, typeof(Quaternion), null, ctx, out _);
            if (el.TryGetProperty("localScale", out var ls)) tr.localScale = (Vector3)JsonData.ReadValue(ls, typeof(Vector3), null, ctx, out _);

            if (hasComps)
            {
                var auto = new HashSet<Component>();
                foreach (var c in comps.EnumerateArray())
                {
                    string tname = c.TryGetProperty("$type", out var tn) ? tn.GetString() : null;
                    var t = TypeFinder.Find(tname, typeof(Component));
                    if (t == null) { Debug.LogError("Resources: unknown component type '" + tname + "' in prefab " + fallbackName); continue; }
                    Component comp;
                    if (typeof(Transform).IsAssignableFrom(t)) comp = go.transform;
                    else
                    {
                        comp = go.m_Components.FirstOrDefault(x => x.GetType() == t && auto.Remove(x));
                        if (comp == null)
                        {
                            var before = new HashSet<Component>(go.m_Components);
                            comp = Lifecycle.AddComponent(go, t, false);
                            foreach (var x in go.m_Components) if (x != comp && !before.Contains(x)) auto.Add(x);
                        }
                    }
                    if (comp != null) pairs.Add(new KeyValuePair<Component, JsonElement>(comp, c.Clone()));
                }
            }
            if (el.TryGetProperty("children", out var ch) && ch.ValueKind == JsonValueKind.Array)
                foreach (var c in ch.EnumerateArray()) BuildNode(c, go.transform, "GameObject", pairs);
            return go;
        }
    }
}
