/*
 * Chains count single horizontal waves on the keyboard, each one going up or down. Run stores the
 * settings in fields and resets waveIndex, then calls NextWave. NextWave starts one wave and
 * passes itself as that wave's completion callback, so each wave starts only when the previous one
 * ends. Because the settings live in shared fields, calling Run again while a chain is running
 * overwrites them.
 */
using System;
using UnityEngine;

namespace AsusAuraEffects
{
    /// <summary>
    /// Several horizontal waves over the keyboard one after another, all up, all down, or alternating.
    /// </summary>
    public class AuraHorizWaveMultiple
    {
        public enum Direction
        {
            Up,
            Down,
            UpAndDown,
            DownAndUp
        }

        private readonly AuraKeyboardEffect keyboardEffect;

        private Color color;
        private Direction direction;
        private float waveDuration;
        private float rowFlashDuration;
        private int count;
        private int waveIndex;
        private Action onComplete;

        public AuraHorizWaveMultiple(AuraKeyboardEffect keyboardEffect)
        {
            this.keyboardEffect = keyboardEffect;
        }

        public void Run(Color color, Direction direction, float waveDuration, float rowFlashDuration, int count, Action onComplete)
        {
            this.color = color;
            this.direction = direction;
            this.waveDuration = waveDuration;
            this.rowFlashDuration = rowFlashDuration;
            this.count = count;
            this.onComplete = onComplete;
            waveIndex = 0;

            NextWave();
        }

        private void NextWave()
        {
            // A count of zero or less ends at once: onComplete is called without any wave.
            if (waveIndex >= count)
            {
                onComplete?.Invoke();
                return;
            }

            bool up = IsWaveUp(waveIndex);
            // Incremented before the wave starts so that the callback, re-entering NextWave, sees
            // the next index.
            waveIndex++;

            if (up)
                keyboardEffect.OneHorizWaveUp(color, waveDuration, rowFlashDuration, NextWave);
            else
                keyboardEffect.OneHorizWaveDown(color, waveDuration, rowFlashDuration, NextWave);
        }

        private bool IsWaveUp(int index)
        {
            switch (direction)
            {
                case Direction.Up: return true;
                case Direction.Down: return false;
                case Direction.UpAndDown: return index % 2 == 0;
                // DownAndUp: index 0 goes down, 1 up, 2 down; UpAndDown is the reverse and starts
                // up.
                default: return index % 2 == 1;
            }
        }
    }
}
