// Stand-in for InControl's InputControl: one control of an InputDevice (a button, a trigger, a stick direction).
// Its raw value is what the device was last given (stand-in: InputDevice.SetControl); small values inside
// LowerDeadZone read as 0.
using System;

namespace InControl
{
    public class InputControl : OneAxisInputControl
    {
        public static readonly InputControl Null = new InputControl("None", InputControlType.None);

        public string Handle { get; }
        public InputControlType Target { get; }
        public float LowerDeadZone { get; set; } = 0.2f;

        internal float nextRawValue;

        public InputControl(string handle, InputControlType target)
        {
            Handle = handle;
            Target = target;
        }

        internal void Update()
        {
            float raw = nextRawValue;
            // A value past the dead zone passes unscaled here; InControl rescales it (0.3 with a
            // 0.2 dead zone reads 0.125 there).
            float deadZoned = Math.Abs(raw) <= LowerDeadZone ? 0f : raw;
            CommitWithValue(deadZoned, raw);
        }
    }
}
