// Stand-in for Unity's serializer rules (UnityEngine, engine side): which fields Unity serializes (public or
// [SerializeField], not [NonSerialized]/static/readonly, of a serializable type), cached per type; used by
// Instantiate, JsonUtility and Resources. Also finds types by name for the Resources data.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class FieldRules
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly ConcurrentDictionary<Type, FieldInfo[]> s_Serialized = new ConcurrentDictionary<Type, FieldInfo[]>();
        static readonly ConcurrentDictionary<Type, FieldInfo[]> s_AllFields = new ConcurrentDictionary<Type, FieldInfo[]>();
        internal static readonly Assembly StubsAssembly = typeof(Object).Assembly;

        // types whose fields the engine itself owns (hierarchy, lifecycle): never copied or read as data
        internal static bool IsCoreBase(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
            || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(GameObject) || t == typeof(object);

        // a stand-in's own data (native state in Unity): all its fields count
        internal static bool IsStubType(Type t) => t.Assembly == StubsAssembly;

        // fields in Unity's serialization order (base class first)
        internal static FieldInfo[] SerializedFields(Type type) => s_Serialized.GetOrAdd(type, t =>
        {
            var chain = new List<Type>();
            for (var b = t; b != null && !IsCoreBase(b); b = b.BaseType) chain.Insert(0, b);
            var r = new List<FieldInfo>();
            foreach (var b in chain)
                foreach (var f in b.GetFields(Declared))
                    if (IsSerializedField(f)) r.Add(f);
            return r.ToArray();
        });

        // fields an Instantiate copies: Unity's serialized ones, and every field a stand-in type declares
        internal static FieldInfo[] CopiedFields(Type type) => s_AllFields.GetOrAdd(type, t =>
        {
            var chain = new List<Type>();
            for (var b = t; b != null && !IsCoreBase(b); b = b.BaseType) chain.Insert(0, b);
            var r = new List<FieldInfo>();
            foreach (var b in chain)
                foreach (var f in b.GetFields(Declared))
                {
                    if (IsStubType(b)) { if (!f.IsLiteral && !typeof(Delegate).IsAssignableFrom(f.FieldType)) r.Add(f); }
                    else if (IsSerializedField(f)) r.Add(f);
                }
            return r.ToArray();
        });

        static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            return IsSerializableType(f.FieldType, 0);
        }

        internal static bool IsSerializableType(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsAbstract || t.IsInterface) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && depth == 0 && IsSerializableType(t.GetElementType(), 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return depth == 0 && IsSerializableType(t.GetGenericArguments()[0], 1);
            if (t.IsGenericTypeDefinition) return false;
            if (t.IsValueType) return IsStubType(t) || IsMarkedSerializable(t) || t == typeof(decimal);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return false;
            return IsMarkedSerializable(t);
        }

        internal static bool IsMarkedSerializable(Type t) => t.IsDefined(typeof(SerializableAttribute), false);

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        // Unity never leaves a serialized array, list or plain serializable class null on an asset or component
        internal static void FillNulls(object o) => FillNulls(o, 0);
        static void FillNulls(object o, int depth)
        {
            if (depth > 7 || o == null) return;
            foreach (var f in SerializedFields(o.GetType()))
            {
                var ft = f.FieldType;
                if (ft.IsPrimitive || ft.IsEnum || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft) || ft.IsValueType) continue;
                var v = f.GetValue(o);
                if (v == null)
                {
                    v = NewInstance(ft);
                    if (v == null) continue;
                    f.SetValue(o, v);
                }
                if (!ft.IsArray && !IsList(ft)) FillNulls(v, depth + 1);
            }
        }

        internal static object NewInstance(Type t)
        {
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t == typeof(string)) return "";
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException)
            {
                // no parameterless constructor (e.g. Texture2D): a blank object
                var o = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                (o as Object)?.EnsureInstanceID();
                return o;
            }
        }
    }

    // finds a type by short or full name in every loaded assembly (the game's first); the assemblies the loaded ones
    // reference are loaded first, so the game's types are found before any of them was touched
    internal static class TypeFinder
    {
        static readonly ConcurrentDictionary<string, Type[]> s_ByName = new ConcurrentDictionary<string, Type[]>();

        internal static Type Find(string name, Type mustDerive)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (!s_ByName.TryGetValue(name, out var all))
            {
                LoadReferences();
                all = Scan(name);
                if (all.Length > 0) s_ByName[name] = all;   // misses are not cached: an assembly may load later
            }
            foreach (var t in all) if (mustDerive == null || mustDerive.IsAssignableFrom(t)) return t;
            return null;
        }

        static Type[] Scan(string n)
        {
            var r = new List<Type>();
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var t in types)
                    if (t != null && (t.FullName == n || t.Name == n)) r.Add(t);
            }
            r.Sort((a, b) => (a.Assembly == FieldRules.StubsAssembly ? 1 : 0) - (b.Assembly == FieldRules.StubsAssembly ? 1 : 0));
            return r.ToArray();
        }

        static void LoadReferences()
        {
            var loaded = new HashSet<string>();
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) loaded.Add(a.GetName().Name);
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (queue.Count > 0)
            {
                var asm = queue.Dequeue();
                if (asm.IsDynamic) continue;
                foreach (var rn in asm.GetReferencedAssemblies())
                {
                    var n = rn.Name;
                    if (loaded.Contains(n) || n.StartsWith("System") || n.StartsWith("Microsoft") || n == "netstandard" || n == "mscorlib") continue;
                    loaded.Add(n);
                    try { queue.Enqueue(Assembly.Load(rn)); } catch (Exception) { }
                }
            }
        }
    }
}
