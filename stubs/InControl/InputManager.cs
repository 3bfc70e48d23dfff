// Stand-in for InControl's InputManager: the attached gamepads, the active device (the one that last gave input) and
// the registered PlayerActionSets, all updated once a frame in EngineLoop.BeforeUpdate (EngineLoop.Reset detaches the
// gamepads and clears the sets' input state). Stand-in only:
// SimulateGamepad() attaches a new gamepad whose controls the start or tests set (InputDevice.SetControl).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl
{
    public static class InputManager
    {
        static readonly List<InputDevice> devices = new List<InputDevice>();
        static readonly List<PlayerActionSet> actionSets = new List<PlayerActionSet>();
        static InputDevice activeDevice;
        static ulong tick;
        static bool hooked;

        public static ReadOnlyCollection<InputDevice> Devices { get; } = devices.AsReadOnly();
        public static InputDevice ActiveDevice => activeDevice ?? InputDevice.Null;
        public static bool Enabled { get; set; } = true;

        public static event Action<InputDevice> OnActiveDeviceChanged;
        public static event Action<InputDevice> OnDeviceAttached;
        public static event Action<InputDevice> OnDeviceDetached;

        static void Hook()
        {
            if (hooked) return;
            hooked = true;
            EngineLoop.BeforeUpdate += Update;
            EngineLoop.AfterReset += OnEngineReset;
        }

        // EngineLoop.Reset (tests): the simulated gamepads go away; action sets stay registered (the game holds them)
        // with no input state.
        static void OnEngineReset()
        {
            foreach (var device in devices) device.IsAttached = false;
            devices.Clear();
            activeDevice = null;
            foreach (var set in actionSets)
            {
                set.StopListening();
                set.ClearInputState();
            }
        }

        public static void AttachDevice(InputDevice device)
        {
            if (device == null || device == InputDevice.Null || devices.Contains(device)) return;
            Hook();
            devices.Add(device);
            device.IsAttached = true;
            OnDeviceAttached?.Invoke(device);
        }

        // Stand-in only: attaches a new gamepad (an Xbox-style controller) and returns it.
        public static InputDevice SimulateGamepad(string name = "Simulated Gamepad")
        {
            var device = new InputDevice(name) { DeviceClass = InputDeviceClass.Controller, DeviceStyle = InputDeviceStyle.XboxOne };
            AttachDevice(device);
            return device;
        }

        internal static void AttachPlayerActionSet(PlayerActionSet set)
        {
            Hook();
            if (!actionSets.Contains(set)) actionSets.Add(set);
        }

        internal static void DetachPlayerActionSet(PlayerActionSet set) => actionSets.Remove(set);

        static void Update()
        {
            if (!Enabled) return;
            tick++;
            InputDevice used = null;
            foreach (var device in devices)
                if (device.Update(tick) && used == null) used = device;
            if (used != null && used != activeDevice)
            {
                activeDevice = used;
                OnActiveDeviceChanged?.Invoke(used);
            }
            foreach (var set in actionSets.ToArray()) set.Update();
        }
    }
}
