// Stand-in for Unity's PlayerPrefs (UnityEngine): string preferences kept in memory and in a file
// (playerprefs.json) under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;
        static string s_LoadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values != null && s_LoadedFrom == FilePath) return s_Values;
                s_LoadedFrom = FilePath;
                s_Values = File.Exists(s_LoadedFrom)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(s_LoadedFrom)) ?? new Dictionary<string, string>()
                    : new Dictionary<string, string>();
                return s_Values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // Each SetString writes the whole file at once in this stub, whereas Unity keeps the
            // change in memory until Save is called or the application quits.
            Save();
        }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        internal static void Reset() { s_Values = null; s_LoadedFrom = null; }
    }
}
