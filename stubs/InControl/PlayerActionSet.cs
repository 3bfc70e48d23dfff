// Stand-in for InControl's PlayerActionSet: a group of PlayerActions (plus two-axis actions made of them)
// updated once a frame by InputManager, reading gamepad bindings from Device (or the active device, or the most
// recently used of IncludeDevices). Save() writes the bindings as text (one line per action: name, then its bindings,
// tab-separated, e.g. "Use\tKey:E\tDevice:Action1"), Load(text) puts them back.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace InControl
{
    public abstract class PlayerActionSet
    {
        readonly List<PlayerAction> actions = new List<PlayerAction>();
        readonly List<PlayerTwoAxisAction> twoAxisActions = new List<PlayerTwoAxisAction>();
        readonly BindingListener listener = new BindingListener();
        internal PlayerAction listenWithAction;

        // The gamepad this set reads; null = InputManager.ActiveDevice (or the latest used of IncludeDevices).
        public InputDevice Device { get; set; }
        public List<InputDevice> IncludeDevices { get; } = new List<InputDevice>();
        public ReadOnlyCollection<PlayerAction> Actions { get; }
        public bool Enabled { get; set; } = true;
        public BindingListenOptions ListenOptions { get; set; } = new BindingListenOptions();

        public BindingSourceType LastInputType { get; private set; } = BindingSourceType.None;
        public InputDeviceClass LastDeviceClass { get; private set; } = InputDeviceClass.Unknown;
        public InputDeviceStyle LastDeviceStyle { get; private set; } = InputDeviceStyle.Unknown;
        public event Action<BindingSourceType> OnLastInputTypeChanged;

        public bool IsListeningForBinding => listenWithAction != null;

        // The device whose controls the gamepad bindings read this frame.
        public InputDevice ActiveDevice
        {
            get
            {
                if (Device != null) return Device;
                if (IncludeDevices.Count == 0) return InputManager.ActiveDevice;
                InputDevice best = null;
                foreach (var device in IncludeDevices)
                    if (device.IsAttached && (best == null || device.LastInputTick > best.LastInputTick)) best = device;
                return best ?? InputDevice.Null;
            }
        }

        protected PlayerActionSet()
        {
            Actions = actions.AsReadOnly();
            InputManager.AttachPlayerActionSet(this);
        }

        public PlayerAction CreatePlayerAction(string name) => new PlayerAction(name, this);

        internal void AddPlayerAction(PlayerAction action)
        {
            if (GetPlayerActionByName(action.Name) != null)
                throw new InvalidOperationException("Action '" + action.Name + "' already exists in this set.");
            actions.Add(action);
        }

        public PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeXAction, PlayerAction positiveXAction,
            PlayerAction negativeYAction, PlayerAction positiveYAction)
        {
            var action = new PlayerTwoAxisAction(negativeXAction, positiveXAction, negativeYAction, positiveYAction);
            twoAxisActions.Add(action);
            return action;
        }

        public PlayerAction GetPlayerActionByName(string name) => actions.FirstOrDefault(a => a.Name == name);

        // Every action back to its default bindings.
        public void Reset()
        {
            foreach (var action in actions) action.ResetBindings();
        }

        public void ClearInputState()
        {
            foreach (var action in actions) action.ClearInputState();
            foreach (var action in twoAxisActions) action.ClearInputState();
        }

        // Stops updating this set.
        public void Destroy()
        {
            StopListening();
            InputManager.DetachPlayerActionSet(this);
        }

        public string Save()
        {
            var sb = new StringBuilder();
            foreach (var action in actions)
            {
                sb.Append(action.Name);
                foreach (var binding in action.Bindings) sb.Append('\t').Append(binding.Serialize());
                sb.Append('\n');
            }
            return sb.ToString();
        }

        // Actions named in the text get exactly the bindings listed there; other actions keep theirs.
        public void Load(string data)
        {
            if (string.IsNullOrEmpty(data)) return;
            foreach (var line in data.Split('\n'))
            {
                var parts = line.TrimEnd('\r').Split('\t');
                var action = GetPlayerActionByName(parts[0]);
                if (action == null) continue;
                action.ClearBindings();
                for (int i = 1; i < parts.Length; i++)
                {
                    var binding = BindingSource.Deserialize(parts[i]);
                    if (binding != null) action.AddBinding(binding);
                }
            }
        }

        internal void StartListening(PlayerAction action)
        {
            StopListening();
            listenWithAction = action;
            listener.Begin(action.ActiveDevice);
        }

        internal void StopListening()
        {
            var action = listenWithAction;
            if (action == null) return;
            listenWithAction = null;
            (action.ListenOptions ?? ListenOptions)?.OnBindingEnded?.Invoke(action);
        }

        internal void NoteInput(PlayerAction action)
        {
            LastDeviceClass = action.LastDeviceClass;
            LastDeviceStyle = action.LastDeviceStyle;
            if (LastInputType == action.LastInputType) return;
            LastInputType = action.LastInputType;
            OnLastInputTypeChanged?.Invoke(LastInputType);
        }

        internal void Update()
        {
            var device = ActiveDevice;
            // While listening for a binding the set's actions read no input (the press being bound does not act).
            bool listening = listenWithAction != null;
            if (listening) listener.Update(this, listenWithAction, device);
            foreach (var action in actions) action.Update(device, Enabled && !listening);
            foreach (var action in twoAxisActions) action.Update();
        }
    }
}
