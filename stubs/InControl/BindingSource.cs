// Stand-in for InControl's BindingSource (what a PlayerAction reads its value from) with its three kinds:
// KeyBindingSource (a key or key chord), MouseBindingSource (a mouse button, wheel or motion) and DeviceBindingSource
// (a gamepad control read from the action set's device). Bindings compare by value (== and Equals).
using System;

namespace InControl
{
    public enum BindingSourceType
    {
        None, DeviceBindingSource, KeyBindingSource, MouseBindingSource, UnknownDeviceBindingSource,
    }

    public abstract class BindingSource : IEquatable<BindingSource>
    {
        public abstract string Name { get; }
        public abstract string DeviceName { get; }
        public abstract BindingSourceType BindingSourceType { get; }
        public virtual InputDeviceClass DeviceClass => InputDeviceClass.Unknown;
        public virtual InputDeviceStyle DeviceStyle => InputDeviceStyle.Unknown;

        // The action this binding belongs to (set when it is added).
        public PlayerAction BoundTo { get; internal set; }

        public abstract float GetValue(InputDevice inputDevice);

        public bool GetState(InputDevice inputDevice) => GetValue(inputDevice) != 0f;

        public abstract bool Equals(BindingSource other);

        /// <summary>
        /// Bindings are written here as text such as "Key:LeftShift+A", and Deserialize reads that
        /// text back; InControl's BindingSource instead saves to a BinaryWriter and loads from a
        /// BinaryReader.
        /// </summary>
        internal abstract string Serialize();

        // Parses what Serialize wrote ("Key:LeftShift+A", "Mouse:RightButton", "Device:Action1"); null if unknown.
        internal static BindingSource Deserialize(string text)
        {
            int colon = text.IndexOf(':');
            if (colon < 0) return null;
            string kind = text.Substring(0, colon), value = text.Substring(colon + 1);
            switch (kind)
            {
                case "Key": return new KeyBindingSource(KeyCombo.Deserialize(value));
                case "Mouse": return new MouseBindingSource((Mouse)Enum.Parse(typeof(Mouse), value));
                case "Device": return new DeviceBindingSource((InputControlType)Enum.Parse(typeof(InputControlType), value));
            }
            return null;
        }

        public override bool Equals(object obj) => obj is BindingSource other && Equals(other);
        public override int GetHashCode() => Serialize().GetHashCode();
        public override string ToString() => Name;

        public static bool operator ==(BindingSource a, BindingSource b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a is null || b is null) return false;
            return a.Equals(b);
        }

        public static bool operator !=(BindingSource a, BindingSource b) => !(a == b);
    }

    public class KeyBindingSource : BindingSource
    {
        public KeyCombo Control { get; protected set; }

        public KeyBindingSource(KeyCombo keyCombo) { Control = keyCombo; }
        public KeyBindingSource(params Key[] keys) { Control = new KeyCombo(keys); }

        public override string Name => Control.ToString();
        public override string DeviceName => "Keyboard";
        public override BindingSourceType BindingSourceType => BindingSourceType.KeyBindingSource;
        public override InputDeviceClass DeviceClass => InputDeviceClass.Keyboard;
        public override float GetValue(InputDevice inputDevice) => Control.IsPressed ? 1f : 0f;
        public override bool Equals(BindingSource other) => other is KeyBindingSource k && k.Control == Control;
        internal override string Serialize() => "Key:" + Control.Serialize();
    }

    public class MouseBindingSource : BindingSource
    {
        public Mouse Control { get; protected set; }

        public MouseBindingSource(Mouse mouseControl) { Control = mouseControl; }

        public override string Name => MouseInfo.Name(Control);
        public override string DeviceName => "Mouse";
        public override BindingSourceType BindingSourceType => BindingSourceType.MouseBindingSource;
        public override InputDeviceClass DeviceClass => InputDeviceClass.Mouse;
        public override float GetValue(InputDevice inputDevice) => MouseInfo.GetValue(Control);
        public override bool Equals(BindingSource other) => other is MouseBindingSource m && m.Control == Control;
        internal override string Serialize() => "Mouse:" + Control;
    }

    public class DeviceBindingSource : BindingSource
    {
        public InputControlType Control { get; protected set; }

        public DeviceBindingSource(InputControlType control) { Control = control; }

        public override string Name => KeyInfo.SplitWords(Control.ToString());

        public override string DeviceName
        {
            get
            {
                var device = BoundTo?.ActiveDevice;
                return device == null || device == InputDevice.Null ? "Controller" : device.Name;
            }
        }

        public override BindingSourceType BindingSourceType => BindingSourceType.DeviceBindingSource;
        public override InputDeviceClass DeviceClass => InputDeviceClass.Controller;

        public override InputDeviceStyle DeviceStyle =>
            BoundTo?.ActiveDevice?.DeviceStyle ?? InputDeviceStyle.Unknown;

        public override float GetValue(InputDevice inputDevice) =>
            inputDevice == null ? 0f : inputDevice.GetControl(Control).Value;

        public override bool Equals(BindingSource other) => other is DeviceBindingSource d && d.Control == Control;
        internal override string Serialize() => "Device:" + Control;
    }
}
