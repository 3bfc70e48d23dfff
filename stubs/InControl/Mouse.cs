// Stand-in for InControl's Mouse enum (mouse buttons, wheel and motion a MouseBindingSource can name) and how each one
// is read from UnityEngine.Input.
using System;
using UnityEngine;

namespace InControl
{
    /// <summary>
    /// This stub names mouse buttons only up to Button5, where InControl's Mouse enum goes on to
    /// Button9.
    /// </summary>
    public enum Mouse
    {
        None,
        LeftButton, RightButton, MiddleButton, Button4, Button5,
        NegativeX, PositiveX, NegativeY, PositiveY,
        PositiveScrollWheel, NegativeScrollWheel,
    }

    internal static class MouseInfo
    {
        public static float GetValue(Mouse control)
        {
            switch (control)
            {
                case Mouse.LeftButton: return Button(0);
                case Mouse.RightButton: return Button(1);
                case Mouse.MiddleButton: return Button(2);
                case Mouse.Button4: return Button(3);
                case Mouse.Button5: return Button(4);
                case Mouse.NegativeX: return Math.Max(0f, -Input.GetAxisRaw("Mouse X"));
                case Mouse.PositiveX: return Math.Max(0f, Input.GetAxisRaw("Mouse X"));
                case Mouse.NegativeY: return Math.Max(0f, -Input.GetAxisRaw("Mouse Y"));
                case Mouse.PositiveY: return Math.Max(0f, Input.GetAxisRaw("Mouse Y"));
                case Mouse.PositiveScrollWheel: return Math.Max(0f, Input.mouseScrollDelta.y);
                case Mouse.NegativeScrollWheel: return Math.Max(0f, -Input.mouseScrollDelta.y);
            }
            return 0f;
        }

        // Held, or gone down this frame (a click within one frame counts too).
        static float Button(int button) => Input.GetMouseButton(button) || Input.GetMouseButtonDown(button) ? 1f : 0f;

        public static string Name(Mouse control)
        {
            switch (control)
            {
                case Mouse.LeftButton: return "Left Mouse Button";
                case Mouse.RightButton: return "Right Mouse Button";
                case Mouse.MiddleButton: return "Middle Mouse Button";
                case Mouse.Button4: return "Mouse Button 4";
                case Mouse.Button5: return "Mouse Button 5";
                case Mouse.PositiveScrollWheel: return "Wheel Up";
                case Mouse.NegativeScrollWheel: return "Wheel Down";
                case Mouse.NegativeX: return "Mouse Left";
                case Mouse.PositiveX: return "Mouse Right";
                case Mouse.NegativeY: return "Mouse Down";
                case Mouse.PositiveY: return "Mouse Up";
            }
            return "None";
        }
    }
}
