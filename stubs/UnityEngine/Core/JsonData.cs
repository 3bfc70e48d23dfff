// Stand-in for Unity's JSON field reader/writer (UnityEngine, engine side): JsonUtility's rules (serialized fields
// only, enums as ints, no dictionaries or properties) and, for the Resources data, the same reader with
// $type / $res / $ref and a lenient field look-up (private fields, m_Name, settable properties).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    internal sealed class JsonReadContext
    {
        public bool Lenient;                 // Resources data: also non-serialized fields and properties
        public bool ResolveObjects;          // Resources data: $res / $ref; JsonUtility skips object references
        public GameObject PrefabRoot;        // target of $ref paths
    }

    internal static class JsonData
    {
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly ConcurrentDictionary<(Type, string, bool), MemberInfo> s_Members = new ConcurrentDictionary<(Type, string, bool), MemberInfo>();

        static FieldInfo[] DataFields(Type t) => FieldRules.IsStubType(t) && t.IsValueType ? FieldRules.CopiedFields(t) : FieldRules.SerializedFields(t);

        static MemberInfo FindMember(Type t, string name, bool lenient)
        {
            lenient |= FieldRules.IsStubType(t);
            return s_Members.GetOrAdd((t, name, lenient), k =>
            {
                foreach (var f in DataFields(k.Item1)) if (f.Name == k.Item2) return f;
                if (!k.Item3) return null;
                string cap = char.ToUpperInvariant(k.Item2[0]) + k.Item2.Substring(1);
                foreach (var n in new[] { k.Item2, "m_" + cap, "m_" + k.Item2, "_" + k.Item2 })
                    for (var b = k.Item1; b != null && !FieldRules.IsCoreBase(b); b = b.BaseType)
                    {
                        var f = b.GetField(n, Inst | BindingFlags.DeclaredOnly);
                        if (f != null && !f.IsStatic && !f.IsLiteral) return f;
                    }
                for (var b = k.Item1; b != null; b = b.BaseType)
                {
                    var p = b.GetProperty(k.Item2, Inst | BindingFlags.DeclaredOnly);
                    if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) return p;
                }
                return null;
            });
        }

        // ---------------- reading ----------------
        internal static void ReadInto(object target, JsonElement obj, JsonReadContext ctx)
        {
            if (obj.ValueKind != JsonValueKind.Object) return;
            var type = target.GetType();
            foreach (var p in obj.EnumerateObject())
            {
                if (p.Name.Length == 0 || p.Name[0] == '$') continue;
                var m = FindMember(type, p.Name, ctx.Lenient);
                if (m is FieldInfo f)
                {
                    var v = ReadValue(p.Value, f.FieldType, f.GetValue(target), ctx, out bool ok);
                    if (ok) f.SetValue(target, v);
                }
                else if (m is PropertyInfo pi)
                {
                    var cur = pi.CanRead ? pi.GetValue(target) : null;
                    var v = ReadValue(p.Value, pi.PropertyType, cur, ctx, out bool ok);
                    if (ok) pi.SetValue(target, v);
                }
            }
        }

        internal static object ReadValue(JsonElement el, Type t, object existing, JsonReadContext ctx, out bool ok)
        {
            ok = true;
            var k = el.ValueKind;
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (!ctx.ResolveObjects) { ok = false; return null; }
                return k == JsonValueKind.Null ? null : ResolveObject(el, t, ctx);
            }
            if (k == JsonValueKind.Null)
            {
                if (t.IsValueType) { ok = false; return null; }
                return t == typeof(string) ? "" : null;
            }
            try
            {
                if (t == typeof(string)) return k == JsonValueKind.String ? el.GetString() : el.GetRawText();
                if (t == typeof(bool))
                {
                    if (k == JsonValueKind.True) return true;
                    if (k == JsonValueKind.False) return false;
                    if (k == JsonValueKind.Number) return el.GetDouble() != 0;
                    if (k == JsonValueKind.String) return bool.Parse(el.GetString());
                }
                if (t.IsEnum)
                {
                    if (k == JsonValueKind.String) return Enum.Parse(t, el.GetString(), true);
                    if (k == JsonValueKind.Number) return Enum.ToObject(t, el.GetInt64());
                    ok = false; return null;
                }
                if (t.IsPrimitive || t == typeof(decimal))
                {
                    if (t == typeof(char)) return k == JsonValueKind.String ? (el.GetString() + "\0")[0] : (char)el.GetInt32();
                    if (k == JsonValueKind.Number)
                    {
                        if (t == typeof(long)) return el.GetInt64();
                        if (t == typeof(ulong)) return el.GetUInt64();
                        if (t == typeof(double)) return el.GetDouble();
                        if (t == typeof(float)) return (float)el.GetDouble();
                        if (t == typeof(decimal)) return el.GetDecimal();
                        return Convert.ChangeType(el.TryGetInt64(out var l) ? l : (long)el.GetDouble(), t, CultureInfo.InvariantCulture);
                    }
                    if (k == JsonValueKind.String) return Convert.ChangeType(el.GetString(), t, CultureInfo.InvariantCulture);
                    if (k == JsonValueKind.True || k == JsonValueKind.False) return Convert.ChangeType(k == JsonValueKind.True ? 1 : 0, t);
                    ok = false; return null;
                }
                if (t.IsArray)
                {
                    if (k != JsonValueKind.Array) { ok = false; return null; }
                    var et = t.GetElementType();
                    var items = new List<object>();
                    foreach (var e in el.EnumerateArray()) items.Add(ReadValue(e, et, null, ctx, out bool iok) is var v && iok ? v : Default(et));
                    var arr = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                if (FieldRules.IsList(t))
                {
                    if (k != JsonValueKind.Array) { ok = false; return null; }
                    var et = t.GetGenericArguments()[0];
                    var list = (IList)Activator.CreateInstance(t);
                    foreach (var e in el.EnumerateArray()) list.Add(ReadValue(e, et, null, ctx, out bool iok) is var v && iok ? v : Default(et));
                    return list;
                }
                if (k != JsonValueKind.Object || typeof(Delegate).IsAssignableFrom(t)) { ok = false; return null; }
                var concrete = t;
                if (el.TryGetProperty("$type", out var tn))
                {
                    var named = TypeFinder.Find(tn.GetString(), t);
                    if (named != null) concrete = named;
                }
                if (concrete.IsAbstract || concrete.IsInterface) { ok = false; return null; }
                if (!ctx.Lenient && !concrete.IsValueType && !FieldRules.IsSerializableType(concrete, 0)) { ok = false; return null; }
                if (concrete.IsGenericType && concrete.GetGenericTypeDefinition() == typeof(Dictionary<,>)) { ok = false; return null; }
                object inst = existing != null && existing.GetType() == concrete ? existing : FieldRules.NewInstance(concrete);
                ReadInto(inst, el, ctx);
                return inst;
            }
            catch (Exception e) when (e is FormatException || e is InvalidOperationException || e is ArgumentException || e is OverflowException || e is InvalidCastException)
            {
                ok = false;
                return null;
            }
        }

        static object Default(Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;

        static Object ResolveObject(JsonElement el, Type t, JsonReadContext ctx)
        {
            Object found = null;
            string component = null;
            if (el.ValueKind == JsonValueKind.String) found = Resources.Load(el.GetString(), typeof(Component).IsAssignableFrom(t) ? typeof(GameObject) : t);
            else if (el.ValueKind == JsonValueKind.Object)
            {
                if (el.TryGetProperty("$component", out var c)) component = c.GetString();
                if (el.TryGetProperty("$res", out var r))
                    found = Resources.Load(r.GetString(), component != null || typeof(Component).IsAssignableFrom(t) ? typeof(GameObject) : t);
                else if (el.TryGetProperty("$ref", out var rf) && ctx.PrefabRoot != null)
                {
                    var path = rf.GetString();
                    var tr = string.IsNullOrEmpty(path) ? ctx.PrefabRoot.transform : ctx.PrefabRoot.transform.Find(path);
                    found = tr?.gameObject;
                }
            }
            if (found is GameObject go && (component != null || !t.IsAssignableFrom(typeof(GameObject))))
            {
                var ct = component != null ? TypeFinder.Find(component, typeof(Component)) : t;
                found = ct == null ? null : go.GetComponent(ct);
            }
            return found != null && t.IsInstanceOfType(found) ? found : null;
        }

        // ---------------- writing ----------------
        internal static string Write(object o, bool pretty)
        {
            var sb = new StringBuilder();
            WriteObject(sb, o, pretty, 0);
            return sb.ToString();
        }

        static void WriteObject(StringBuilder sb, object o, bool pretty, int indent)
        {
            var fields = DataFields(o.GetType());
            sb.Append('{');
            bool first = true;
            foreach (var f in fields)
            {
                // Fields of UnityEngine.Object types are left out here, whereas Unity's
                // JsonUtility writes each such reference as its instance ID.
                if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                if (!first) sb.Append(',');
                first = false;
                NewLine(sb, pretty, indent + 1);
                WriteString(sb, f.Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, f.GetValue(o), f.FieldType, pretty, indent + 1);
            }
            if (!first) NewLine(sb, pretty, indent);
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object v, Type t, bool pretty, int indent)
        {
            if (t == typeof(string)) { WriteString(sb, (string)v ?? ""); return; }
            if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
            if (t.IsEnum) { sb.Append(Convert.ToInt64(v, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)); return; }
            if (t == typeof(float)) { sb.Append(Number(((float)v).ToString("R", CultureInfo.InvariantCulture))); return; }
            if (t == typeof(double)) { sb.Append(Number(((double)v).ToString("R", CultureInfo.InvariantCulture))); return; }
            if (t == typeof(char)) { sb.Append(((int)(char)v).ToString(CultureInfo.InvariantCulture)); return; }
            if (t.IsPrimitive || t == typeof(decimal)) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            if (t.IsArray || FieldRules.IsList(t))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                sb.Append('[');
                bool first = true;
                if (v != null)
                    foreach (var e in (IEnumerable)v)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        NewLine(sb, pretty, indent + 1);
                        // Each array or list element of an Object type is written as an empty
                        // object here, where Unity's JsonUtility records the referenced object's
                        // instance ID.
                        if (typeof(Object).IsAssignableFrom(et)) sb.Append("{}");
                        else WriteValue(sb, e, et, pretty, indent + 1);
                    }
                if (!first) NewLine(sb, pretty, indent);
                sb.Append(']');
                return;
            }
            v ??= FieldRules.NewInstance(t);
            WriteObject(sb, v, pretty, indent);
        }

        static string Number(string s) =>
            s.IndexOf('.') >= 0 || s.IndexOf('E') >= 0 || s.IndexOf('N') >= 0 || s.IndexOf('I') >= 0 ? s : s + ".0";

        static void NewLine(StringBuilder sb, bool pretty, int indent)
        {
            if (!pretty) return;
            sb.Append('\n').Append(' ', indent * 4);
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
