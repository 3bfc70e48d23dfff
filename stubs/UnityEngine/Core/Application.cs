// Stand-in for Unity's Application (UnityEngine): data folders (set by the start or the tests), version, platform
// flags, frame rate, Quit (ends the frame loop: EngineLoop.QuitRequested), OpenURL (recorded).
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string s_DataPath, s_PersistentDataPath;

        // stand-in-only setters: the start / tests point these at folders of their own
        public static string dataPath
        {
            get => s_DataPath ??= Path.Combine(Path.GetTempPath(), "unity-standin", "Data");
            set => s_DataPath = value;
        }
        public static string persistentDataPath
        {
            get => s_PersistentDataPath ??= Path.Combine(Path.GetTempPath(), "unity-standin", "Persistent");
            set => s_PersistentDataPath = value;
        }
        public static string version { get; set; } = "1.0";
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;

        // stand-in only: the last address OpenURL was asked to open
        public static string lastOpenedURL { get; private set; }
        public static void OpenURL(string url) => lastOpenedURL = url;

        public static void Quit()
        {
            if (EngineLoop.QuitRequested) return;
            Lifecycle.BroadcastAll("OnApplicationQuit", null);
            EngineLoop.QuitRequested = true;
        }
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22,
        Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
        Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36,
        Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }
}
