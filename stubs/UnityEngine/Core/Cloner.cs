// Stand-in for Unity's Instantiate (UnityEngine, engine side): clones a GameObject hierarchy with its components,
// copying serialized fields (lists, arrays and plain serializable classes deep-copied) and pointing references to
// objects inside the cloned hierarchy at their copies; ScriptableObjects and other assets are copied field by field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly object Skip = new object();

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return CloneAsset(original);

            var map = new Dictionary<Object, Object>();
            var root = CloneStructure(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            foreach (var kv in map)
                if (kv.Key is Component sc) CopyFields(sc, kv.Value, map);

            // place the root, then bring the hierarchy to life
            var src = srcGo.transform;
            var rt = root.transform;
            if (position.HasValue)
            {
                rt.SetLocalRaw(src.localPosition, src.localRotation, src.localScale);
                Attach(root, parent);
                rt.position = position.Value;
                rt.rotation = rotation.Value;
            }
            else if (parent != null && !worldSpace)
            {
                rt.SetLocalRaw(src.localPosition, src.localRotation, src.localScale);
                Attach(root, parent);
            }
            else
            {
                rt.SetLocalRaw(src.position, src.rotation, src.localScale);
                Attach(root, parent);
                if (parent != null) { rt.position = src.position; rt.rotation = src.rotation; }
            }
            foreach (var v in map.Values) if (v is GameObject g) g.m_Dormant = false;
            Lifecycle.ActivateHierarchy(root);
            return map[original];
        }

        static void Attach(GameObject root, Transform parent)
        {
            if (parent != null) parent.AttachChildRaw(root.transform);
            else SceneRegistry.AddRoot(root, SceneRegistry.ActiveSceneData);
        }

        static GameObject CloneStructure(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true, src.transform.GetType());
            map[src] = go;
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            var st = src.transform;
            go.transform.SetLocalRaw(st.localPosition, st.localRotation, st.localScale);
            map[st] = go.transform;
            foreach (var c in src.m_Components)
            {
                if (c is Transform) continue;
                var nc = Lifecycle.CreateComponent(c.GetType());
                nc.m_GameObject = go;
                go.m_Components.Add(nc);
                map[c] = nc;
                if (c is Behaviour b) ((Behaviour)nc).m_EnabledSelf = b.m_EnabledSelf;
            }
            foreach (var ch in st.m_Children)
                go.transform.AttachChildRaw(CloneStructure(ch.m_GameObject, map).transform);
            return go;
        }

        static Object CloneAsset(Object original)
        {
            var t = original.GetType();
            var copy = (Object)FieldRules.NewInstance(t);
            var map = new Dictionary<Object, Object> { [original] = copy };
            CopyFields(original, copy, map);
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject so) so.Enliven();
            return copy;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in FieldRules.CopiedFields(src.GetType()))
            {
                var v = CopyValue(f.GetValue(src), f.FieldType, map, 0);
                if (v == Skip) continue;
                if (v == null && !FieldRules.IsStubType(f.DeclaringType) && NeedsInstance(f.FieldType))
                    v = FieldRules.NewInstance(f.FieldType);
                f.SetValue(dst, v);
            }
        }

        static bool NeedsInstance(Type t) =>
            !t.IsValueType && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && FieldRules.IsSerializableType(t, 0);

        static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is Delegate) return Skip;
            // Past this depth a nested value is copied as null with no message, whereas Unity also
            // stops serializing at a depth limit but logs a warning when it does.
            if (depth > 9) return null;
            if (t.IsArray)
            {
                var a = (Array)v;
                if (a.Rank != 1) return Skip;
                var et = t.GetElementType();
                var r = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    var e = CopyValue(a.GetValue(i), et, map, depth + 1);
                    if (e != Skip) r.SetValue(e, i);
                }
                return r;
            }
            if (FieldRules.IsList(t))
            {
                var et = t.GetGenericArguments()[0];
                var src = (IList)v;
                var r = (IList)Activator.CreateInstance(t, src.Count);
                foreach (var item in src)
                {
                    var e = CopyValue(item, et, map, depth + 1);
                    r.Add(e == Skip ? item : e);
                }
                return r;
            }
            if (t.IsValueType)
            {
                if (!HasReferences(t)) return v;
                CopyFields(v, v, map, depth);   // v is already a boxed copy: replace its references by copies
                return v;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                // only stand-ins hold dictionaries that get here (Unity does not serialize them): copy when every
                // key and value can be copied, else keep the constructor's
                var args = t.GetGenericArguments();
                var r = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)v)
                {
                    var k = CopyValue(e.Key, args[0], map, depth + 1);
                    var val = CopyValue(e.Value, args[1], map, depth + 1);
                    if (k == Skip || val == Skip || k == null) return Skip;
                    r[k] = val;
                }
                return r;
            }
            if (!FieldRules.IsMarkedSerializable(t)) return Skip;
            var obj = FieldRules.NewInstance(t);
            CopyFields(v, obj, map, depth);
            return obj;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in FieldRules.CopiedFields(src.GetType()))
            {
                var v = CopyValue(f.GetValue(src), f.FieldType, map, depth + 1);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        static readonly Dictionary<Type, bool> s_HasRefs = new Dictionary<Type, bool>();
        static bool HasReferences(Type t)
        {
            lock (s_HasRefs)
            {
                if (s_HasRefs.TryGetValue(t, out var r)) return r;
                r = false;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && (!f.FieldType.IsValueType || HasReferences(f.FieldType)) && f.FieldType != typeof(string)) { r = true; break; }
                s_HasRefs[t] = r;
                return r;
            }
        }
    }
}
