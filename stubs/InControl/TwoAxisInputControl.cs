// Stand-in for InControl's TwoAxisInputControl: a stick-like pair of values (X right positive, Y up positive)
// committed once a frame; pressed while not centred, WasPressed/WasReleased only in the frame that changed.
using UnityEngine;

namespace InControl
{
    public class TwoAxisInputControl
    {
        bool state, lastState, cleared;

        public float X { get; private set; }
        public float Y { get; private set; }
        public Vector2 Value => new Vector2(X, Y);
        public Vector2 Vector => new Vector2(X, Y);
        public bool IsPressed => state;
        public bool WasPressed => state && !lastState;
        public bool WasReleased => !state && lastState;

        internal void CommitWithAxes(float x, float y)
        {
            lastState = state;
            X = x;
            Y = y;
            state = x != 0f || y != 0f;
            if (cleared) { lastState = state; cleared = false; }
        }

        public void ClearInputState()
        {
            X = Y = 0f;
            state = lastState = false;
            cleared = true;
        }
    }
}
