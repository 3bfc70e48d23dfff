// Stand-in for Unity's Input (UnityEngine): keyboard/mouse/axis state that the start and tests set through the
// stand-in-only setters below; "down"/"up" edges and the typed characters last until the end of the frame
// (EngineLoop.AfterLateUpdate).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
        static Vector3 s_MousePosition;
        static Vector2 s_MouseDelta;
        static Vector2 s_Scroll;
        static string s_InputString = "";
        static bool s_Hooked;

        static void Hook()
        {
            if (s_Hooked) return;
            s_Hooked = true;
            EngineLoop.AfterLateUpdate += EndFrame;
            EngineLoop.AfterReset += () => { ResetInputAxes(); s_MousePosition = Vector3.zero; };
        }

        // Clears this frame's edges (keys that went down/up, mouse delta, scroll); called after LateUpdate.
        static void EndFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            s_MouseDelta = Vector2.zero;
            s_Scroll = Vector2.zero;
            s_InputString = "";
        }

        // ---- stand-in-only setters ----
        /// Presses (true) or releases (false) a key or mouse button; GetKeyDown/GetKeyUp answer true until the end of the frame.
        public static void SetKey(KeyCode key, bool pressed)
        {
            Hook();
            if (pressed) { if (s_Held.Add(key)) s_Down.Add(key); }
            else if (s_Held.Remove(key)) s_Up.Add(key);
        }
        public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);
        /// Moves the mouse; the move is this frame's "Mouse X"/"Mouse Y" axis (in pixels).
        public static void SetMousePosition(Vector3 position)
        {
            Hook();
            s_MouseDelta += (Vector2)(position - s_MousePosition);
            s_MousePosition = position;
        }
        /// Characters typed this frame (inputString).
        public static void SetInputString(string typed) { Hook(); s_InputString = typed ?? ""; }
        public static void SetMouseScrollDelta(Vector2 delta) { Hook(); s_Scroll = delta; }
        /// Holds an axis at a value until set again (overrides keys and mouse for that axis).
        public static void SetAxis(string axisName, float value) { Hook(); s_Axes[axisName] = value; }
        /// Releases every key and clears axes and mouse state.
        public static void ResetInputAxes()
        {
            s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_Axes.Clear();
            s_MouseDelta = Vector2.zero; s_Scroll = Vector2.zero;
        }

        // ---- Unity API ----
        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static bool GetKey(string name) => GetKey(KeyFromName(name));
        public static bool GetKeyDown(string name) => GetKeyDown(KeyFromName(name));
        public static bool GetKeyUp(string name) => GetKeyUp(KeyFromName(name));
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static bool anyKey => s_Held.Count > 0;
        public static bool anyKeyDown => s_Down.Count > 0;
        public static Vector3 mousePosition => s_MousePosition;
        public static Vector2 mouseScrollDelta => s_Scroll;
        public static string inputString => s_InputString;

        public static float GetAxisRaw(string axisName)
        {
            if (s_Axes.TryGetValue(axisName, out float v)) return v;
            switch (axisName.ToLowerInvariant())
            {
                case "horizontal": return KeyAxis(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow);
                case "vertical": return KeyAxis(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow);
                case "mouse x": return s_MouseDelta.x;
                case "mouse y": return s_MouseDelta.y;
                case "mouse scrollwheel": return s_Scroll.y;
                default: return 0f;
            }
        }
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);

        static float KeyAxis(KeyCode pos1, KeyCode pos2, KeyCode neg1, KeyCode neg2)
            => (GetKey(pos1) || GetKey(pos2) ? 1f : 0f) - (GetKey(neg1) || GetKey(neg2) ? 1f : 0f);

        // Unity key names: "a", "1", "[1]", "space", "return", "left shift", "up", "f5", "mouse 0", ...
        static KeyCode KeyFromName(string name)
        {
            string n = name.Trim().ToLowerInvariant();
            if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
            if (n.Length == 3 && n[0] == '[' && char.IsDigit(n[1]) && n[2] == ']') return KeyCode.Keypad0 + (n[1] - '0');
            switch (n)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": return KeyCode.KeypadEnter;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
                case "left cmd": return KeyCode.LeftCommand;
                case "right cmd": return KeyCode.RightCommand;
                case "page up": return KeyCode.PageUp;
                case "page down": return KeyCode.PageDown;
            }
            if (Enum.TryParse(n.Replace(" ", ""), true, out KeyCode k)) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }
}
