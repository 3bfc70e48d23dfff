// Stand-in for InControl's OneAxisInputControl: the per-frame state of one value (a device control or a player
// action). The value is committed once a frame; IsPressed follows it, WasPressed/WasReleased hold only in the frame the
// pressed state changed.
using System;

namespace InControl
{
    public class OneAxisInputControl
    {
        float value, lastValue, rawValue;
        bool state, lastState, cleared;

        // A value at or below this (in magnitude) does not count as pressed.
        public float StateThreshold { get; set; }

        public float Value => value;
        public float LastValue => lastValue;
        public float RawValue => rawValue;
        public bool IsPressed => state;
        public bool WasPressed => state && !lastState;
        public bool WasReleased => !state && lastState;
        public bool HasChanged => state != lastState || value != lastValue;

        internal void CommitWithValue(float newValue, float newRawValue)
        {
            lastValue = value;
            lastState = state;
            value = newValue;
            rawValue = newRawValue;
            state = Math.Abs(newValue) > StateThreshold;
            if (cleared) { lastValue = value; lastState = state; cleared = false; }
        }

        internal void CommitWithValue(float newValue) => CommitWithValue(newValue, newValue);

        // Forget the current state: nothing pressed, no edge this frame; as InControl, the next commit gives no edge
        // either (a key still held then is pressed, not newly pressed).
        public void ClearInputState()
        {
            value = lastValue = rawValue = 0f;
            state = lastState = false;
            cleared = true;
        }
    }
}
