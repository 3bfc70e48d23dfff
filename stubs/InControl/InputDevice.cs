// Stand-in for InControl's InputDevice: a gamepad with one InputControl per InputControlType, sticks and d-pad as
// two-axis controls, and rumble. Stand-in only: SetControl gives a control its raw value (kept until set again; read
// at the next frame), LeftMotor/RightMotor tell the rumble last asked for.
using System;
using System.Collections.Generic;

namespace InControl
{
    /// <summary>
    /// Unlike this stub, an InControl device has only the controls its profile adds; there
    /// GetControl gives InputControl.Null for the rest. Here the constructor gives every
    /// InputControlType except None a control, InputDevice.Null included.
    /// </summary>
    public class InputDevice
    {
        public static readonly InputDevice Null = new InputDevice("None") { DeviceClass = InputDeviceClass.Unknown };

        readonly Dictionary<InputControlType, InputControl> controls = new Dictionary<InputControlType, InputControl>();

        public string Name { get; set; }
        public InputDeviceClass DeviceClass { get; set; } = InputDeviceClass.Controller;
        public InputDeviceStyle DeviceStyle { get; set; } = InputDeviceStyle.Generic;
        public bool IsAttached { get; internal set; }

        // The frame (InputManager tick) this device last had a control pressed or moved.
        public ulong LastInputTick { get; private set; }

        public bool IsActive
        {
            get
            {
                foreach (var control in controls.Values)
                    if (control.IsPressed) return true;
                return false;
            }
        }

        public TwoAxisInputControl LeftStick { get; } = new TwoAxisInputControl();
        public TwoAxisInputControl RightStick { get; } = new TwoAxisInputControl();
        public TwoAxisInputControl DPad { get; } = new TwoAxisInputControl();

        public InputDevice(string name)
        {
            Name = name;
            foreach (InputControlType type in Enum.GetValues(typeof(InputControlType)))
                if (type != InputControlType.None)
                    controls[type] = new InputControl(KeyInfo.SplitWords(type.ToString()), type);
        }

        public InputControl GetControl(InputControlType controlType) =>
            controls.TryGetValue(controlType, out var control) ? control : InputControl.Null;

        public InputControl LeftStickUp => GetControl(InputControlType.LeftStickUp);
        public InputControl LeftStickDown => GetControl(InputControlType.LeftStickDown);
        public InputControl LeftStickLeft => GetControl(InputControlType.LeftStickLeft);
        public InputControl LeftStickRight => GetControl(InputControlType.LeftStickRight);
        public InputControl LeftStickButton => GetControl(InputControlType.LeftStickButton);
        public InputControl RightStickUp => GetControl(InputControlType.RightStickUp);
        public InputControl RightStickDown => GetControl(InputControlType.RightStickDown);
        public InputControl RightStickLeft => GetControl(InputControlType.RightStickLeft);
        public InputControl RightStickRight => GetControl(InputControlType.RightStickRight);
        public InputControl RightStickButton => GetControl(InputControlType.RightStickButton);
        public InputControl DPadUp => GetControl(InputControlType.DPadUp);
        public InputControl DPadDown => GetControl(InputControlType.DPadDown);
        public InputControl DPadLeft => GetControl(InputControlType.DPadLeft);
        public InputControl DPadRight => GetControl(InputControlType.DPadRight);
        public InputControl LeftTrigger => GetControl(InputControlType.LeftTrigger);
        public InputControl RightTrigger => GetControl(InputControlType.RightTrigger);
        public InputControl LeftBumper => GetControl(InputControlType.LeftBumper);
        public InputControl RightBumper => GetControl(InputControlType.RightBumper);
        public InputControl Action1 => GetControl(InputControlType.Action1);
        public InputControl Action2 => GetControl(InputControlType.Action2);
        public InputControl Action3 => GetControl(InputControlType.Action3);
        public InputControl Action4 => GetControl(InputControlType.Action4);

        // Rumble: the motor speeds (0..1) last asked for.
        public float LeftMotor { get; private set; }
        public float RightMotor { get; private set; }

        /// <summary>
        /// In InControl the base InputDevice's Vibrate(left, right) has an empty body, and device
        /// classes for real hardware override it to drive the motors. This stub only clamps both
        /// speeds to 0..1 and stores them in LeftMotor and RightMotor.
        /// </summary>
        public void Vibrate(float leftMotor, float rightMotor)
        {
            LeftMotor = Math.Clamp(leftMotor, 0f, 1f);
            RightMotor = Math.Clamp(rightMotor, 0f, 1f);
        }

        public void Vibrate(float intensity) => Vibrate(intensity, intensity);

        public void StopVibration() => Vibrate(0f, 0f);

        // Stand-in only: the raw value (0..1; a stick direction's deflection) the control reads from the next frame on.
        public void SetControl(InputControlType controlType, float value)
        {
            if (controls.TryGetValue(controlType, out var control)) control.nextRawValue = value;
        }

        // Stand-in only: SetControl(controlType, 1) / SetControl(controlType, 0).
        public void Press(InputControlType controlType) => SetControl(controlType, 1f);
        public void Release(InputControlType controlType) => SetControl(controlType, 0f);

        // Commits every control's value for this frame; true when a control was pressed or moved.
        internal bool Update(ulong tick)
        {
            bool hadInput = false;
            foreach (var control in controls.Values)
            {
                control.Update();
                if (control.IsPressed && control.HasChanged) hadInput = true;
            }
            LeftStick.CommitWithAxes(LeftStickRight.Value - LeftStickLeft.Value, LeftStickUp.Value - LeftStickDown.Value);
            RightStick.CommitWithAxes(RightStickRight.Value - RightStickLeft.Value, RightStickUp.Value - RightStickDown.Value);
            DPad.CommitWithAxes(DPadRight.Value - DPadLeft.Value, DPadUp.Value - DPadDown.Value);
            if (hadInput) LastInputTick = tick;
            return hadInput;
        }

        public override string ToString() => Name;
    }
}
