/*
 * Plays a damage game-over sequence on the keyboard as a single coroutine hosted by the given
 * AuraKeyboardEffect. Play yields each nested coroutine in turn, so the fade-in, the three pulses
 * and the fade-out never overlap. onComplete is called only after the last step ends.
 */
using System;
using System.Collections;
using UnityEngine;

namespace AsusAuraEffects
{
    /// <summary>
    /// Game over by damage: the keyboard fades into the colour, pulses a few times and fades out to black.
    /// </summary>
    public class AuraGameOverOfDamage
    {
        private const float FadeInDuration = 0.5f;
        private const float PulseHalfPeriod = 0.25f;
        private const int PulseCount = 3;
        private const float FadeOutDuration = 1.5f;

        private readonly AuraKeyboardEffect keyboardEffect;

        public AuraGameOverOfDamage(AuraKeyboardEffect keyboardEffect)
        {
            this.keyboardEffect = keyboardEffect;
        }

        public void Run(Color color, Action onComplete)
        {
            keyboardEffect.StartCoroutine(Play(color, onComplete));
        }

        private IEnumerator Play(Color color, Action onComplete)
        {
            yield return keyboardEffect.StartCoroutine(keyboardEffect.FadeInAllKeys(color, FadeInDuration));
            yield return keyboardEffect.StartCoroutine(keyboardEffect.Pulse(color, PulseHalfPeriod, PulseCount, true, null));
            yield return keyboardEffect.StartCoroutine(keyboardEffect.FadeOutAllKeys(color, FadeOutDuration));
            // Reached only while the host keeps running the coroutine; a null callback is skipped.
            onComplete?.Invoke();
        }
    }
}
