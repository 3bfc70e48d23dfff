// Stand-in for InControl's Key enum (keyboard keys a KeyBindingSource can name) and the key helper the bindings
// use: how a Key maps onto Unity's KeyCode (held, or gone down this frame, in UnityEngine.Input), whether it is a modifier, its display name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    /// <summary>
    /// This stub names fewer keys than InControl's Key enum, which also has keys such as CapsLock;
    /// a key missing here cannot be made into a KeyBindingSource.
    /// </summary>
    public enum Key
    {
        None,
        Shift, Alt, Command, Control,
        LeftShift, LeftAlt, LeftCommand, LeftControl,
        RightShift, RightAlt, RightCommand, RightControl,
        Escape,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Key0, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Backquote, Minus, Equals, Backspace, Tab, LeftBracket, RightBracket, Backslash, Semicolon, Quote,
        Return, Comma, Period, Slash, Space,
        Insert, Delete, Home, End, PageUp, PageDown,
        LeftArrow, RightArrow, UpArrow, DownArrow,
        Pad0, Pad1, Pad2, Pad3, Pad4, Pad5, Pad6, Pad7, Pad8, Pad9,
        Numlock, PadDivide, PadMultiply, PadMinus, PadPlus, PadEnter, PadPeriod,
    }

    internal static class KeyInfo
    {
        static readonly Dictionary<Key, KeyCode[]> codes = new Dictionary<Key, KeyCode[]>();

        static KeyInfo()
        {
            foreach (Key key in Enum.GetValues(typeof(Key)))
            {
                if (key == Key.None) continue;
                string name = key.ToString();
                KeyCode[] mapped;
                switch (key)
                {
                    case Key.Shift: mapped = new[] { KeyCode.LeftShift, KeyCode.RightShift }; break;
                    case Key.Alt: mapped = new[] { KeyCode.LeftAlt, KeyCode.RightAlt }; break;
                    case Key.Control: mapped = new[] { KeyCode.LeftControl, KeyCode.RightControl }; break;
                    case Key.Command: mapped = new[] { KeyCode.LeftCommand, KeyCode.RightCommand }; break;
                    case Key.Numlock: mapped = new[] { KeyCode.Numlock }; break;
                    default:
                        if (name.StartsWith("Key")) name = "Alpha" + name.Substring(3);
                        else if (name.StartsWith("Pad")) name = "Keypad" + name.Substring(3);
                        mapped = new[] { (KeyCode)Enum.Parse(typeof(KeyCode), name, true) };
                        break;
                }
                codes[key] = mapped;
            }
        }

        public static bool IsPressed(Key key)
        {
            if (!codes.TryGetValue(key, out var mapped)) return false;
            foreach (var code in mapped)
                if (Input.GetKey(code) || Input.GetKeyDown(code)) return true; // a tap within one frame counts too
            return false;
        }

        // The combined modifiers (Shift, Alt, Command, Control) and their left/right forms.
        public static bool IsModifier(Key key) => key >= Key.Shift && key <= Key.RightControl;

        // The keys the binding listener reports: every key but the left/right forms of the modifiers.
        public static IEnumerable<Key> ListenableKeys()
        {
            foreach (Key key in Enum.GetValues(typeof(Key)))
                if (key != Key.None && !(key >= Key.LeftShift && key <= Key.RightControl))
                    yield return key;
        }

        public static string Name(Key key)
        {
            switch (key)
            {
                case Key.Backquote: return "`";
                case Key.Minus: return "-";
                case Key.Equals: return "=";
                case Key.LeftBracket: return "[";
                case Key.RightBracket: return "]";
                case Key.Backslash: return "\\";
                case Key.Semicolon: return ";";
                case Key.Quote: return "'";
                case Key.Comma: return ",";
                case Key.Period: return ".";
                case Key.Slash: return "/";
                case Key.PadDivide: return "Pad /";
                case Key.PadMultiply: return "Pad *";
                case Key.PadMinus: return "Pad -";
                case Key.PadPlus: return "Pad +";
                case Key.PadPeriod: return "Pad .";
                case Key.PadEnter: return "Pad Enter";
            }
            string name = key.ToString();
            if (key >= Key.Key0 && key <= Key.Key9) return name.Substring(3);
            if (key >= Key.Pad0 && key <= Key.Pad9) return "Pad " + name.Substring(3);
            return SplitWords(name);
        }

        // "LeftArrow" -> "Left Arrow"
        internal static string SplitWords(string name)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && !char.IsUpper(name[i - 1])) sb.Append(' ');
                else if (i > 0 && char.IsDigit(name[i]) && !char.IsDigit(name[i - 1])) sb.Append(' ');
                sb.Append(name[i]);
            }
            return sb.ToString();
        }
    }
}
