// Stand-in for Unity's JsonUtility (UnityEngine): public and [SerializeField] fields of serializable types,
// enums as numbers, no properties or dictionaries; UnityEngine.Object references are left out.
using System;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonReadContext s_Ctx = new JsonReadContext();

        public static string ToJson(object obj) => obj == null ? "" : JsonData.Write(obj, false);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var obj = FieldRules.NewInstance(type);
            FromJsonOverwrite(json, obj);
            return obj;
        }
        /// <summary>
        /// This is private in this stub, as is FromJson(string, Type) above, while Unity's
        /// JsonUtility makes both of them public.
        /// </summary>
        static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            using (doc) JsonData.ReadInto(objectToOverwrite, doc.RootElement, s_Ctx);
        }
    }
}
