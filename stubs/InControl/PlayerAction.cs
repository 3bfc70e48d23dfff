// Stand-in for InControl's PlayerAction: a named action of a PlayerActionSet whose value each frame is the strongest
// of its bindings (keys and mouse from UnityEngine.Input, gamepad controls from the set's device). Keeps default
// bindings for ResetBindings and can listen for the next input to bind (through its owner set).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InControl
{
    /// <summary>
    /// Update reads every binding only when enabled, keeps the first binding with the largest
    /// magnitude, and commits that value, or 0 when none is nonzero. The chosen binding sets
    /// LastInputType and the device class and style, which the owner set then takes up. Every
    /// binding operation refuses null. ReplaceBinding, given a binding the action already holds,
    /// only removes the old one.
    /// </summary>
    public class PlayerAction : OneAxisInputControl
    {
        readonly List<BindingSource> bindings = new List<BindingSource>();
        readonly List<BindingSource> defaultBindings = new List<BindingSource>();

        public string Name { get; }
        public PlayerActionSet Owner { get; }
        public ReadOnlyCollection<BindingSource> Bindings { get; }

        // Null = the owner set's ListenOptions.
        public BindingListenOptions ListenOptions { get; set; }

        public BindingSourceType LastInputType { get; private set; } = BindingSourceType.None;
        public InputDeviceClass LastDeviceClass { get; private set; } = InputDeviceClass.Unknown;
        public InputDeviceStyle LastDeviceStyle { get; private set; } = InputDeviceStyle.Unknown;

        public InputDevice ActiveDevice => Owner?.ActiveDevice ?? InputManager.ActiveDevice;

        public bool IsListeningForBinding => Owner != null && Owner.listenWithAction == this;

        public PlayerAction(string name, PlayerActionSet owner)
        {
            Name = name;
            Owner = owner;
            Bindings = bindings.AsReadOnly();
            owner?.AddPlayerAction(this);
        }

        public void AddDefaultBinding(params Key[] keys) => AddDefaultBinding(new KeyBindingSource(keys));
        public void AddDefaultBinding(KeyCombo keyCombo) => AddDefaultBinding(new KeyBindingSource(keyCombo));
        public void AddDefaultBinding(Mouse control) => AddDefaultBinding(new MouseBindingSource(control));
        public void AddDefaultBinding(InputControlType control) => AddDefaultBinding(new DeviceBindingSource(control));

        public void AddDefaultBinding(BindingSource binding)
        {
            if (binding == null || defaultBindings.Contains(binding)) return;
            defaultBindings.Add(binding);
            AddBinding(binding);
        }

        // False when the binding is null or the action already has it.
        public bool AddBinding(BindingSource binding)
        {
            if (binding == null || HasBinding(binding)) return false;
            binding.BoundTo = this;
            bindings.Add(binding);
            return true;
        }

        public bool ReplaceBinding(BindingSource findBinding, BindingSource withBinding)
        {
            int index = bindings.IndexOf(findBinding);
            if (index < 0 || withBinding == null) return false;
            if (HasBinding(withBinding)) { bindings.RemoveAt(index); return true; }
            withBinding.BoundTo = this;
            bindings[index] = withBinding;
            return true;
        }

        public bool HasBinding(BindingSource binding) => binding != null && bindings.Contains(binding);

        public void ClearBindings() => bindings.Clear();

        public void ResetBindings()
        {
            bindings.Clear();
            foreach (var binding in defaultBindings) AddBinding(binding);
        }

        // Captures the next key / mouse button / gamepad control pressed (as ListenOptions allow) as a new binding.
        public void ListenForBinding() => Owner?.StartListening(this);

        public void StopListeningForBinding()
        {
            if (IsListeningForBinding) Owner.StopListening();
        }

        internal void Update(InputDevice device, bool enabled)
        {
            float value = 0f;
            BindingSource source = null;
            if (enabled)
            {
                foreach (var binding in bindings)
                {
                    float v = binding.GetValue(device);
                    if (System.Math.Abs(v) > System.Math.Abs(value)) { value = v; source = binding; }
                }
            }
            if (source != null)
            {
                LastInputType = source.BindingSourceType;
                LastDeviceClass = source.BindingSourceType == BindingSourceType.DeviceBindingSource ? device.DeviceClass : source.DeviceClass;
                LastDeviceStyle = source.BindingSourceType == BindingSourceType.DeviceBindingSource ? device.DeviceStyle : InputDeviceStyle.Unknown;
                Owner?.NoteInput(this);
            }
            CommitWithValue(value);
        }
    }
}
