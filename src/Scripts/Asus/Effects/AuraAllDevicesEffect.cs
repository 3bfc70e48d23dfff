/*
 * A single persistent object that runs a whole-system effect, currently only a flash, over every
 * light through SetAllLightsToColor while the per-device effects are paused. Flash resets
 * everything, asks the keyboard and device effects to drop non-permanent effects, marks the flash
 * as running and starts a coroutine that fades from black up to the colour and back, then calls a
 * callback. Update clears the running marker after minEffectTime so a later flash may start.
 * ResetEffects needs AsusAuraController.auraService to be set.
 */
using System;
using System.Collections;
using UnityEngine;

namespace AsusAuraEffects
{
    public class AuraAllDevicesEffect : MonoBehaviour
    {
        public static AuraAllDevicesEffect Instance { get; private set; }

        private Effect fullEffect;
        private float minEffectTime;
        private float resetEffectTypeTimer;

        private enum Effect
        {
            None,
            Flash
        }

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

        private void Update()
        {
            // The marker timer runs separately from the coroutine, but both advance by
            // Time.deltaTime over the same duration.
            if (fullEffect == Effect.None)
                return;

            resetEffectTypeTimer += Time.deltaTime;
            if (resetEffectTypeTimer >= minEffectTime)
            {
                fullEffect = Effect.None;
                resetEffectTypeTimer = 0;
            }
        }

        public void Flash(Color color, float duration, Action onComplete)
        {
            // Если сейчас уже идёт эффект вспышки, то выходим
            if (fullEffect == Effect.Flash)
                return;

            // Resetting first also sets fullEffect to None and stops any coroutine, so the state
            // is rebuilt below.
            ResetEffects();

            if (AsusAuraController.isPerKeyKeyboard)
                AuraKeyboardEffect.Instance.ResetNonPermanentEffect(true);
            
            if (AsusAuraController.isDevices)
                AuraNonKeyboardEffect.Instance.ResetNonPermanentEffect(true);

            minEffectTime = duration;
            fullEffect = Effect.Flash;
            StartCoroutine(LightFlashOnAllDevices(color, duration, onComplete));
        }

        public void ResetEffects()
        {
            fullEffect = Effect.None;
            // Stopping coroutines cuts an unfinished flash short, so its onComplete callback never
            // runs.
            StopAllCoroutines();

            if (AsusAuraController.isPerKeyKeyboard)
                AuraKeyboardEffect.Instance.ResetNonPermanentEffect(false);

            if (AsusAuraController.isDevices)
                AuraNonKeyboardEffect.Instance.ResetNonPermanentEffect(false);

            AsusAuraController.auraService.SetAllLightsToColor(0, 0, 0, 255);
        }

        // Эффект вспышки на всех устройствах AURA
        private IEnumerator LightFlashOnAllDevices(Color color, float duration, Action onComplete)
        {
            // With duration 0.5, each half lasts 0.25 s. Ratio rises as time / 0.25 until time
            // reaches 0.25, then snaps to 1 and time restarts. It then falls as 1 - time / 0.25,
            // and the loop ends once ratio reaches 0 on the way down.
            var halfDuration = duration / 2;
            var forward = true;
            var time = 0f;
            var ratio = 0f;

            var updateTimer = 0f;
            var updateTime = 1f / AsusAuraController.Instance.auraFPS;

            while (forward || ratio > 0f)
            {
                if (forward)
                {
                    ratio = time / halfDuration;
                    if (time >= halfDuration)
                    {
                        forward = false;
                        ratio = 1f;
                        time = 0f;
                    }
                }
                else
                {
                    ratio = 1f - time / halfDuration;
                    if (time >= halfDuration)
                    {
                        ratio = 0f;
                    }
                }

                time += Time.deltaTime;
                updateTimer += Time.deltaTime;

                // The end values 0 and 1 are always sent so the peak and the black finish are
                // shown. Frames between them are limited to the auraFPS rate.
                if (ratio == 0f || ratio == 1f || updateTimer >= updateTime)
                {
                    float r;

                    if (forward)
                    {
                        // Eases in while rising and eases out while falling.
                        r = AnimHelper.EaseInSine(ratio);
                    }
                    else
                    {
                        r = AnimHelper.EaseOutSine(ratio);
                    }

                    var c = Color.Lerp(Color.black, color, r);
                    AsusAuraController.auraService.SetAllLightsToColor(intc(c.r), intc(c.g), intc(c.b), 255);
                    updateTimer = 0f;
                }

                yield return null;
            }

            // Forces black in case the last frame left a small value, then runs the caller's
            // callback.
            AsusAuraController.auraService.SetAllLightsToColor(0, 0, 0, 255);
            onComplete?.Invoke();
        }


        private uint intc(float colorComponentValue)
        {
            return (uint) (colorComponentValue * 255);
        }
    }
}
