/*
 * Serializable input device kind: keyboard, X joystick or touch.
 */
using System;

[Serializable]
public enum InputDeviceType
{
    Keyboard,
    XJoystick,
    Touch
}
