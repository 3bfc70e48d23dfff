// Stand-in for InControl's InputControlType (the controls of a gamepad) and the device enums InputDeviceClass and
// InputDeviceStyle.
namespace InControl
{
    public enum InputControlType
    {
        None,
        LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight, LeftStickButton,
        RightStickUp, RightStickDown, RightStickLeft, RightStickRight, RightStickButton,
        DPadUp, DPadDown, DPadLeft, DPadRight,
        LeftTrigger, RightTrigger, LeftBumper, RightBumper,
        Action1, Action2, Action3, Action4,
        Start, Back, Select, Menu, Options, System, Pause, Home, Share, View,
    }

    public enum InputDeviceClass
    {
        Unknown, Controller, Keyboard, Mouse,
    }

    public enum InputDeviceStyle
    {
        Unknown, Generic, Xbox360, XboxOne, PlayStation3, PlayStation4, PlayStation5, NintendoSwitch, Steam,
    }
}
