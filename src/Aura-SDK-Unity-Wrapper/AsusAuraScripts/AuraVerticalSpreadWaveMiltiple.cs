/*
 * Plays count vertical spread waves on the keyboard one after another. Run stores the settings and
 * resets the counter, then NextWave starts one wave and passes itself as that wave's completion
 * callback, so each finished wave starts the next one until count waves have played and onComplete
 * fires.
 */
using System;
using UnityEngine;

namespace AsusAuraEffects
{
    /// <summary>
    /// Several vertical spread waves (from the middle of the keyboard to both sides) one after another.
    /// </summary>
    public class AuraVerticalSpreadWaveMiltiple
    {
        private readonly AuraKeyboardEffect keyboardEffect;

        private Color color;
        private float waveDuration;
        private float columnFlashDuration;
        private int count;
        private int waveIndex;
        private Action onComplete;

        public AuraVerticalSpreadWaveMiltiple(AuraKeyboardEffect keyboardEffect)
        {
            this.keyboardEffect = keyboardEffect;
        }

        public void Run(Color color, float waveDuration, float columnFlashDuration, int count, Action onComplete)
        {
            this.color = color;
            this.waveDuration = waveDuration;
            this.columnFlashDuration = columnFlashDuration;
            this.count = count;
            this.onComplete = onComplete;
            waveIndex = 0;

            NextWave();
        }

        private void NextWave()
        {
            // With count 0 or less, onComplete fires at once and no wave plays.
            if (waveIndex >= count)
            {
                onComplete?.Invoke();
                return;
            }

            // The counter goes up before the wave starts, so a completion that arrives at once
            // still moves the chain toward count.
            waveIndex++;
            keyboardEffect.OneVerticalSpreadWave(color, waveDuration, columnFlashDuration, NextWave);
        }
    }
}
