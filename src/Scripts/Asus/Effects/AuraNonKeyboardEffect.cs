using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AsusAuraEffects
{
    /// <summary>
    /// Effects on the Aura devices that are not per-key keyboards (light strips, mice, motherboards...): each
    /// device's lights are treated as one line, light 0 first. Waves and the progress bar are short effects; the glow
    /// is the permanent one, shown again when a short effect ends.
    /// </summary>
    public class AuraNonKeyboardEffect : MonoBehaviour
    {
        private enum Effect
        {
            None,
            Wave,
            ShuttleWave,
            ProgressBar
        }

        private enum PermanentEffect
        {
            None,
            Glow
        }

        private Effect curEffect = Effect.None;
        private PermanentEffect curPermEffect = PermanentEffect.None;

        private Color glowColor;
        private float glowRatio;

        public static AuraNonKeyboardEffect Instance { get; private set; }

        /// <summary>
        /// Only the first instance lives on across scene loads. Later copies destroy their own
        /// object.
        /// </summary>
        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// A wave along every device's lights, from the first light to the last.
        /// </summary>
        public void Wave(Color color, float waveDuration, float lightFlashDuration)
        {
            // Asking for the running effect again is ignored, so it is not restarted. A different
            // effect replaces it.
            if (curEffect == Effect.Wave)
                return;

            // This stops every coroutine, including the previous RunEffect, so its end-of-effect
            // cleanup does not run over the new effect.
            ResetNonPermanentEffect();
            curEffect = Effect.Wave;
            StartCoroutine(RunEffect(WaveLine(color, waveDuration, lightFlashDuration, false)));
        }

        /// <summary>
        /// A wave along every device's lights there and back.
        /// </summary>
        public void ShuttleWave(Color color, float waveDuration, float lightFlashDuration)
        {
            if (curEffect == Effect.ShuttleWave)
                return;

            ResetNonPermanentEffect();
            curEffect = Effect.ShuttleWave;
            // Each pass takes half the time. A wave of 2 runs two 1-second passes, each followed
            // by lightFlashDuration for the last light to fade.
            StartCoroutine(RunEffect(ShuttleWaveLines(color, waveDuration / 2f, lightFlashDuration)));
        }

        /// <summary>
        /// The lights of every device light up one after another over fillDuration, stay lit for holdDuration, then
        /// the effect ends.
        /// </summary>
        public void ProgressBar(Color color, float fillDuration, float holdDuration)
        {
            if (curEffect == Effect.ProgressBar)
                return;

            ResetNonPermanentEffect();
            curEffect = Effect.ProgressBar;
            StartCoroutine(RunEffect(FillLines(color, fillDuration, holdDuration)));
        }

        /// <summary>
        /// Permanent effect: every light glows with the colour at the given brightness (0..1).
        /// </summary>
        public void GlowEffect(Color color, float ratio)
        {
            curPermEffect = PermanentEffect.Glow;
            glowColor = color;
            glowRatio = Mathf.Clamp01(ratio);

            // While a short effect runs, the glow is only stored. RunEffect shows it when that
            // effect ends.
            if (curEffect == Effect.None && AsusAuraController.isPermanentEffectsAllowed)
                ApplyGlow();
        }

        public void ResetNonPermanentEffect(bool resetLights = true)
        {
            if (curEffect == Effect.None)
                return;

            curEffect = Effect.None;
            StopAllCoroutines();

            if (resetLights)
                SetAllLights(Color.black);
            else
                RestorePermanentEffect();
        }

        public void ResetPermanentEffect()
        {
            curPermEffect = PermanentEffect.None;
            if (curEffect == Effect.None)
                SetAllLights(Color.black);
        }

        public void RestorePermanentEffect()
        {
            if (!AsusAuraController.isPermanentEffectsAllowed)
                return;

            switch (curPermEffect)
            {
                case PermanentEffect.Glow:
                    ApplyGlow();
                    break;
                case PermanentEffect.None:
                    break;
            }
        }

        private void ApplyGlow()
        {
            SetAllLights(Color.Lerp(Color.black, glowColor, glowRatio));
        }

        /// <summary>
        /// When the effect ends, lights go black before the glow is put back, so they stay off when
        /// permanent effects are not allowed.
        /// </summary>
        private IEnumerator RunEffect(IEnumerator effect)
        {
            yield return StartCoroutine(effect);
            curEffect = Effect.None;
            SetAllLights(Color.black);
            RestorePermanentEffect();
        }

        private IEnumerator ShuttleWaveLines(Color color, float passDuration, float lightFlashDuration)
        {
            yield return StartCoroutine(WaveLine(color, passDuration, lightFlashDuration, false));
            yield return StartCoroutine(WaveLine(color, passDuration, lightFlashDuration, true));
        }

        // Light i (of n) flashes (fades in and out over lightFlashDuration) starting at i * waveDuration / n
        private IEnumerator WaveLine(Color color, float waveDuration, float lightFlashDuration, bool backwards)
        {
            // The last light starts close to waveDuration and needs lightFlashDuration more to
            // fade out.
            float totalTime = waveDuration + lightFlashDuration;
            for (float time = 0f; time < totalTime; time += Time.deltaTime)
            {
                ForEachLight((count, index) =>
                {
                    int order = backwards ? count - 1 - index : index;
                    // With 10 lights and waveDuration 1, light 3 starts its flash at 0.3.
                    float lightTime = time - order * waveDuration / count;
                    return Color.Lerp(Color.black, color, FlashRatio(lightTime, lightFlashDuration));
                });
                yield return null;
            }
            SetAllLights(Color.black);
        }

        // Light i (of n) comes on at i * fillDuration / n and stays on
        private IEnumerator FillLines(Color color, float fillDuration, float holdDuration)
        {
            for (float time = 0f; time < fillDuration; time += Time.deltaTime)
            {
                ForEachLight((count, index) => time >= index * fillDuration / count ? color : Color.black);
                yield return null;
            }
            SetAllLights(color);

            for (float time = 0f; time < holdDuration; time += Time.deltaTime)
                yield return null;
        }

        private static float FlashRatio(float time, float duration)
        {
            if (time < 0f || time > duration || duration <= 0f)
                return 0f;

            float half = duration / 2f;
            // Rises and falls linearly. For a duration of 0.4, the ratio is 0.5 at 0.1, 1 at 0.2
            // and 0.5 again at 0.3.
            return time <= half ? time / half : 1f - (time - half) / half;
        }

        private void SetAllLights(Color color)
        {
            ForEachLight((count, index) => color);
        }

        /// <summary>
        /// Sets every light of every device to the colour computed for it (lightCount, lightIndex).
        /// </summary>
        private void ForEachLight(Func<int, int, Color> colorOf)
        {
            Dictionary<uint, uint> devices = AsusAuraController.devices;
            if (devices == null || AsusAuraController.auraService == null)
                return;

            foreach (var device in devices)
            {
                uint type = device.Key;
                int count = (int)device.Value;
                int width = AsusAuraController.auraService.GetDevWidth(type);

                for (int i = 0; i < count; i++)
                {
                    Color c = colorOf(count, i);
                    // Lights are laid out in rows of the device width. With a width of 8, light 10
                    // is at (2, 1). A width of 0 or less puts every light in row 0.
                    uint x = (uint)(width > 0 ? i % width : i);
                    uint y = (uint)(width > 0 ? i / width : 0);
                    AsusAuraController.auraService.UpdateDevKeyLightRGB(type, x, y, intc(c.r), intc(c.g), intc(c.b), 255);
                }
            }
        }

        private static uint intc(float colorComponentValue)
        {
            // Truncated, so 0.5 becomes 127.
            return (uint)(Mathf.Clamp01(colorComponentValue) * 255);
        }
    }
}
