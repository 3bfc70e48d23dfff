/*
 * Fills the keyboard column by column in one coroutine hosted by the AuraKeyboardEffect. Column x
 * starts x * waveDuration / kbW seconds after the first and takes columnFlashDuration to fade in
 * to the full colour. Each frame recolours every started column from the elapsed time. After the
 * loop all columns are set to the full colour, and then onComplete runs.
 */
using System;
using System.Collections;
using UnityEngine;

namespace AsusAuraEffects
{
    /// <summary>
    /// A progress bar over the keyboard: the columns light up from left to right, each fading in, and stay lit;
    /// the effect ends when the bar is full.
    /// </summary>
    public class AuraProgressBarEffect
    {
        private readonly AuraKeyboardEffect keyboardEffect;
        private readonly Color color;
        private readonly float waveDuration;
        private readonly float columnFlashDuration;

        public AuraProgressBarEffect(AuraKeyboardEffect keyboardEffect, Color color, float waveDuration, float columnFlashDuration)
        {
            this.keyboardEffect = keyboardEffect;
            this.color = color;
            this.waveDuration = waveDuration;
            this.columnFlashDuration = columnFlashDuration;
        }

        public void Run(Action onComplete)
        {
            keyboardEffect.StartCoroutine(Fill(onComplete));
        }

        private IEnumerator Fill(Action onComplete)
        {
            int columns = AsusAuraController.kbW;
            float timeBetweenColumns = columns > 0 ? waveDuration / columns : 0f;
            // The last column starts at timeBetweenColumns * (columns - 1). For example, with 10
            // columns, waveDuration 1 and flash 0.2, columns start 0.1 apart and the total is 0.9
            // + 0.2 = 1.1 seconds.
            float totalTime = timeBetweenColumns * (columns - 1) + columnFlashDuration;

            keyboardEffect.RestoreToBlack();

            // Time grows by the frame's deltaTime after each yield, so the first frame draws at
            // time 0, when no column is lit yet.
            for (float time = 0f; time < totalTime; time += Time.deltaTime)
            {
                for (int x = 0; x < columns; x++)
                {
                    float ratio = ColumnRatio(time - x * timeBetweenColumns);
                    // Columns that have not started (ratio 0) are left as they are.
                    if (ratio > 0f)
                        keyboardEffect.SetKeyLineColor(AuraKeyboardEffect.Effect.VertWaveRight, (uint)x, Color.Lerp(Color.black, color, ratio));
                }
                yield return null;
            }

            // The loop can stop before the last column's ratio reaches 1, so every column is set
            // to the full colour here.
            for (int x = 0; x < columns; x++)
                keyboardEffect.SetKeyLineColor(AuraKeyboardEffect.Effect.VertWaveRight, (uint)x, color);

            onComplete?.Invoke();
        }

        private float ColumnRatio(float columnTime)
        {
            if (columnTime <= 0f)
                return 0f;
            // A flash duration of zero or less lights a started column fully at once instead of
            // dividing by it.
            if (columnFlashDuration <= 0f)
                return 1f;
            return Mathf.Clamp01(columnTime / columnFlashDuration);
        }
    }
}
