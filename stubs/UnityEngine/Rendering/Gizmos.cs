// Stand-in for Unity's Gizmos, GUI, GUISkin and GUIStyle (UnityEngine): editor and immediate-mode drawing that is
// never shown here. Gizmos holds its colour and draws nothing; GUI.skin hands out styles by name that hold their
// settings.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Gizmos
    {
        static Gizmos() { EngineLoop.AfterReset += () => color = Color.white; }

        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            fontSize = other.fontSize;
        }

        public string name { get; set; } = "";
        public int fontSize { get; set; }
    }

    public class GUISkin : ScriptableObject
    {
        readonly Dictionary<string, GUIStyle> m_Styles = new Dictionary<string, GUIStyle>();

        // The style of that name (made on first request; names are not case sensitive, as in Unity).
        public GUIStyle GetStyle(string styleName)
        {
            string key = (styleName ?? "").ToLowerInvariant();
            if (!m_Styles.TryGetValue(key, out var s)) m_Styles[key] = s = new GUIStyle { name = styleName };
            return s;
        }
    }

    public static class GUI
    {
        static GUISkin s_Skin;

        public static GUISkin skin
        {
            get
            {
                if (s_Skin == null) s_Skin = ScriptableObject.CreateInstance<GUISkin>();
                return s_Skin;
            }
        }
    }
}
