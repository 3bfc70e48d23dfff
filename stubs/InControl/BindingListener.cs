// Part of the InControl stand-in: the per-set listener behind PlayerAction.ListenForBinding. Each frame it looks for
// a key (with the modifiers held), mouse button, or gamepad control that went down since listening began (inputs
// already held then must be released first); one already bound in the set is refused (listening goes on), otherwise
// it is added to the action or replaces the listen options' binding.
using System.Collections.Generic;
using System.Linq;

namespace InControl
{
    internal class BindingListener
    {
        readonly HashSet<BindingSource> blocked = new HashSet<BindingSource>();
        readonly List<Key> heldModifiers = new List<Key>();
        BindingSource trigger; // the single input that completed the last find (blocked until released)

        static readonly Mouse[] mouseButtons = { Mouse.LeftButton, Mouse.RightButton, Mouse.MiddleButton, Mouse.Button4, Mouse.Button5 };

        public void Begin(InputDevice device)
        {
            blocked.Clear();
            heldModifiers.Clear();
            foreach (var source in Candidates(null, device))
                if (source.GetValue(device) > 0.5f) blocked.Add(source);
        }

        IEnumerable<BindingSource> Candidates(BindingListenOptions options, InputDevice device)
        {
            foreach (var key in KeyInfo.ListenableKeys()) yield return new KeyBindingSource(key);
            if (options == null || options.IncludeMouseButtons)
                foreach (var m in mouseButtons) yield return new MouseBindingSource(m);
            if (device != null && device != InputDevice.Null)
                foreach (InputControlType type in System.Enum.GetValues(typeof(InputControlType)))
                    if (type != InputControlType.None) yield return new DeviceBindingSource(type);
        }

        public void Update(PlayerActionSet set, PlayerAction action, InputDevice device)
        {
            var options = action.ListenOptions ?? set.ListenOptions;
            blocked.RemoveWhere(source => source.GetValue(device) <= 0.5f);
            var found = Detect(options, device);
            if (found == null) return;
            if (trigger != null) blocked.Add(trigger);

            if (!action.IsListeningForBinding) return;

            bool replacing = options.ReplaceBinding != null && action.HasBinding(options.ReplaceBinding);
            if (action.HasBinding(found) && !(replacing && options.ReplaceBinding == found)) return;
            if (set.Actions.Any(a => a != action && a.HasBinding(found))) return;

            if (replacing)
                action.ReplaceBinding(options.ReplaceBinding, found);
            else
                action.AddBinding(found);
            set.listenWithAction = null;
            options.OnBindingAdded?.Invoke(action, found);
            options.OnBindingEnded?.Invoke(action);
        }

        // A key chord is taken when a non-modifier key goes down (with the modifiers then held), or, when only
        // modifiers went down, once they are all released.
        BindingSource Detect(BindingListenOptions options, InputDevice device)
        {
            var modifiersDown = new List<Key>();
            foreach (var source in Candidates(options, device))
            {
                if (source.GetValue(device) <= 0.5f || blocked.Contains(source)) continue;
                if (source is KeyBindingSource keySource)
                {
                    var key = keySource.Control.GetInclude(0);
                    if (KeyInfo.IsModifier(key)) { modifiersDown.Add(key); continue; }
                    var combo = new KeyCombo(modifiersDown.Concat(KeyInfo.ListenableKeys()
                        .Where(k => KeyInfo.IsModifier(k) && KeyInfo.IsPressed(k))).Concat(new[] { key }).ToArray());
                    heldModifiers.Clear();
                    trigger = source;
                    return new KeyBindingSource(combo);
                }
                trigger = source;
                return source;
            }
            foreach (var key in modifiersDown)
                if (!heldModifiers.Contains(key)) heldModifiers.Add(key);
            if (heldModifiers.Count > 0 && modifiersDown.Count == 0)
            {
                var combo = new KeyCombo(heldModifiers.ToArray());
                heldModifiers.Clear();
                trigger = null;
                return new KeyBindingSource(combo);
            }
            return null;
        }
    }
}
