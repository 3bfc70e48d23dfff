// Stand-in for Unity's Debug (UnityEngine): log calls print to standard output; drawing calls draw nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(Text(message));
        /// <summary>
        /// The context object is ignored here; Unity uses it to link the message to that object in
        /// the editor.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => System.Console.WriteLine("[Warning] " + Text(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => System.Console.WriteLine("[Error] " + Text(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => System.Console.WriteLine("[Exception] " + exception);
        public static void LogException(Exception exception, Object context) => LogException(exception);

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
        // pauses the editor; a player has no editor
        public static void Break() { }

        static string Text(object message) => message == null ? "Null" : message.ToString();
    }
}
