using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AsusAuraEffects
{
    /// <summary>
    /// This singleton component drives per-key keyboard effects. It runs at most one non-permanent
    /// effect at a time, and one permanent effect is redrawn whenever a non-permanent effect ends.
    /// </summary>
    public class AuraKeyboardEffect : MonoBehaviour
    {
        /// <summary>
        /// This value guards against restarting the same effect and is set back to None by each
        /// effect's completion or by a reset.
        /// </summary>
        private Effect curEffect = Effect.None;                 // current effect
        /// <summary>
        /// This value survives non-permanent effects and is cleared only by ResetPermanentEffect.
        /// </summary>
        private PermanentEffect curPermEffect = PermanentEffect.None;

        private AuraCircleFillEffect circleFillEffect;

        public enum Effect
        {
            None,
            VertWaveRight,
            VertWaveLeft,
            HorizWaveDown,
            HorizWaveUp,
            VertWaveRightLeft,
            HorizWaveDownUp,
            VertSpreadWave,
            VertSpreadWaveMultiple,
            VertSpreadAndBack,
            HorizWaveMultiple,
            PlayGif,
            ProgressBar,
            GameOverOfDamage,
            CircleFill
        }

        public enum PermanentEffect
        {
            None,
            CircleFill,
        }

        public static AuraKeyboardEffect Instance { get; private set; }

        private void Awake()
        {
            // A later instance destroys its whole GameObject, so only the first survives, and that
            // one is kept across scene loads.
            if (Instance != null)
            {
                Destroy(gameObject);
            }
            else
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        /* EFFECTS - right to left vertical line flash - start */
        /// <summary>
        /// Creates wave that goes from the right to the left. The wave is on vertical lines making a whole keyboard flash from the right to the left using a vertical wave.
        /// </summary>
        /// <param name="color"></param>
        /// <param name="waveDuration"></param>
        /// <param name="vertLineDuration"></param>
        public void VerticalWaveRight(Color color, float waveDuration, float columnFlashDuration, Action onComplete = null)
        {
            //Stop duplicated effect
            if (curEffect == Effect.VertWaveRight)
            {
                // A repeat call while this same effect runs is ignored, and its onComplete is
                // dropped.
                return;
            }
            // Any other running effect is stopped first, and its completion callback is discarded.
            ResetNonPermanentEffect();
            curEffect = Effect.VertWaveRight;
            //Starting vert/horiz wave.
            int mxW = AsusAuraController.kbW;

            // The gap between column starts is waveDuration/kbW, and columns are visited from
            // index 0 up to kbW-1. With 2 s and kbW 20, the last column starts at 1.9 s and ends
            // columnFlashDuration later.
            StartCoroutine(FlashKeyLines(Effect.VertWaveRight,
                waveDuration / mxW,
                columnFlashDuration,
                color,
                0,
                mxW - 1,
                () => {
                    curEffect = Effect.None;
                    RestorePermanentEffect();
                    onComplete?.Invoke();
                }));
        }

        /// <summary>
        /// Creates wave that goes from the left to the right. The wave is on vertical lines making a whole keyboard flash from the left to the right using a vertical wave.
        /// </summary>
        /// <param name="color"></param>
        /// <param name="waveDuration"></param>
        /// <param name="vertLineDuration"></param>
        public void VerticalWaveLeft(Color color, float waveDuration, float columnFlashDuration, Action onComplete = null)
        {
            //Stop duplicated effect
            if (curEffect == Effect.VertWaveLeft)
            {
                return;
            }
            ResetNonPermanentEffect();
            curEffect = Effect.VertWaveLeft;
            //Starting vert/horiz wave.
            int mxW = AsusAuraController.kbW;

            // Columns are visited from index kbW-1 down to 0, with the same per-column gap.
            StartCoroutine(FlashKeyLines(Effect.VertWaveLeft,
                waveDuration / mxW,
                columnFlashDuration,
                color,
                mxW - 1,
                0,
                () => {
                    curEffect = Effect.None;
                    RestorePermanentEffect();
                    onComplete?.Invoke();
                }));
        }

        /// <summary>
        /// Creates wave that goes from the top to the down. The wave is on horizontal lines making a whole keyboard flash from the top to the bottom using a horizontal wave.
        /// </summary>
        /// <param name="color"></param>
        /// <param name="waveDuration"></param>
        /// <param name="rowFlashDuration"></param>
        public void HorizontalWaveDown(Color color, float waveDuration, float rowFlashDuration, Action onComplete = null)
        {
            //Stop duplicated effect
            if (curEffect == Effect.HorizWaveDown)
            {
                return;
            }
            ResetNonPermanentEffect();
            curEffect = Effect.HorizWaveDown;
            //Starting vert/horiz wave.
            int mxH = AsusAuraController.kbH;

            // Rows are visited from index 0 up to kbH-1, with a gap of waveDuration/kbH between
            // row starts.
            StartCoroutine(FlashKeyLines(Effect.HorizWaveDown,
                waveDuration / mxH,
                rowFlashDuration,
                color,
                0,
                mxH - 1,
                () => {
                    curEffect = Effect.None;
                    RestorePermanentEffect();
                    onComplete?.Invoke();
                }));
        }

        /// <summary>
        /// Creates wave that goes from the down to the top. The wave is on horizontal lines making a whole keyboard flash from the down to the top using a horizontal wave.
        /// </summary>
        /// <param name="color"></param>
        /// <param name="waveDuration"></param>
        /// <param name="rowFlashDuration"></param>
        public void HorizontalWaveUp(Color color, float waveDuration, float rowFlashDuration, Action onComplete = null)
        {
            //Stop duplicated effect
            if (curEffect == Effect.HorizWaveUp)
            {
                return;
            }
            ResetNonPermanentEffect();
            curEffect = Effect.HorizWaveUp;
            //Starting vert/horiz wave.
            int mxH = AsusAuraController.kbH;

            // Rows are visited from index kbH-1 down to 0.
            StartCoroutine(FlashKeyLines(Effect.HorizWaveUp,
                waveDuration / mxH,
                rowFlashDuration,
                color,
                mxH - 1,
                0,
                () => {
                    curEffect = Effect.None;
                    RestorePermanentEffect();
                    onComplete?.Invoke();
                }));
        }

        /// <summary>
        /// Creates two waves. One from the right to the left and the other from the left to the right. The waves are on vertical lines making a whole keyboard flash from the right to the lef and back to the right using a vertical wave. 
        /// </summary>
        /// <param name="color"></param>
        /// <param name="waveDuration"></param>
        /// <param name="columnFlashDuration"></param>
        public void VerticalWaveRightAndLeft(Color color, float waveDuration, float columnFlashDuration, Action onComplete = null)
        {
            if (curEffect == Effect.VertWaveRightLeft)
            {
                return;
            }
            ResetNonPermanentEffect();
            // Each pass gets half the total. With waveDuration 2 and kbW 20, each column starts
            // 0.05 s after the previous one.
            float halfDuration = waveDuration / 2.0f;
            curEffect = Effect.VertWaveRightLeft;
            int mxW = AsusAuraController.kbW;

            StartCoroutine(FlashKeyLines(Effect.VertWaveRight,
                halfDuration / mxW,
                columnFlashDuration,
                color,
                0,
                mxW - 1,      
                () =>
                {
                    // This runs inside the completion of the last column of the first pass.
                    // Stopping all coroutines also halts columns still fading from that pass,
                    // which keep the color they had, and any other coroutine on this component.
                    StopAllCoroutines();
                    // The return pass starts at kbW-2 because column kbW-1 was the last one
                    // flashed by the first pass.
                    StartCoroutine(FlashKeyLines(Effect.VertWaveLeft,
                        halfDuration / mxW,
                        columnFlashDuration,
                        color,
                        mxW - 2,
                        0,
                        () => {
                            curEffect = Effect.None;
                            RestorePermanentEffect();
                            onComplete?.Invoke();
                        }));
                }));
        }

        /// <summary>
        /// Creates two waves. One from the top to the bottom and the other from the bottom to the top. The horizontal waves move upon the horizontal lines side by side making the whole keyboard flash downwards and then upwards.
        /// </summary>
        /// <param name="color"></param>
        /// <param name="waveDuration"></param>
        /// <param name="rowFlashDuration"></param>
        public void HorizontalWaveDownAndUp(Color color, float waveDuration, float rowFlashDuration, Action onComplete = null)
        {
            if (curEffect == Effect.HorizWaveDownUp)
            {
                return;
            }
            ResetNonPermanentEffect();
            float halfDuration = waveDuration / 2.0f;
            curEffect = Effect.HorizWaveDownUp;
            int mxH = AsusAuraController.kbH;

            StartCoroutine(FlashKeyLines(Effect.HorizWaveDown,
                halfDuration / mxH,
                rowFlashDuration,
                color,
                0,
                mxH - 1,
                () =>
                {
                    StopAllCoroutines();
                    // The return pass starts at kbH-2 because row kbH-1 was the last one flashed
                    // on the way down.
                    StartCoroutine(FlashKeyLines(Effect.HorizWaveUp,
                        halfDuration / mxH,
                        rowFlashDuration, 
                        color,
                        mxH - 2,
                        0,
                        () => {
                            curEffect = Effect.None;
                            RestorePermanentEffect();
                            onComplete?.Invoke();
                        }));
                }));
        }

        /// <summary>
        /// Creates a wave that can be used in the middle of keyboard. A wave on vertical lines spreading out on two different directions: to the left and the right. The wave is in a direction from the middle to the left and then to the right.
        /// </summary>
        /// <param name="color"></param>
        /// <param name="columnFlashDuration"></param>
        /// <param name="waveDuration"></param>
        public void VerticalSpreadWave(Color color, float waveDuration, float columnFlashDuration, Action onComplete = null)
        {
            if (curEffect == Effect.VertSpreadWave)
            {
                return;
            }
            ResetNonPermanentEffect();
            curEffect = Effect.VertSpreadWave;

            OneVerticalSpreadWave(color, waveDuration, columnFlashDuration, () => {
                curEffect = Effect.None;
                RestorePermanentEffect();
                onComplete?.Invoke();
            });
        }

        /// <summary>
        /// Creates multiple vertical spread waves. The wave is in a direction from the middle to the left and then to the right (works like the VerticalSpreadWave) but there is a presets of number of waves what allows user to create multiple VerticalSpreadWaves happening one after another.
        /// </summary>
        /// <param name="color"></param>
        /// <param name="columnFlashDuration"></param>
        /// <param name="waveDuration"></param>
        /// <param name="count"></param>
        public void VerticalSpreadWaveMultiple(Color color, float waveDuration, float columnFlashDuration, int count, Action onComplete = null)
        {
            if (curEffect == Effect.VertSpreadWaveMultiple)
            {
                return;
            }
            ResetNonPermanentEffect();
            curEffect = Effect.VertSpreadWaveMultiple;

            AuraVerticalSpreadWaveMiltiple av = new AuraVerticalSpreadWaveMiltiple(this);
            av.Run(color, waveDuration, columnFlashDuration, count, 
                () => {
                    curEffect = Effect.None;
                    RestorePermanentEffect();
                    onComplete?.Invoke();
                });
        }
        /// <summary>
        /// Creates multiple horizontal wavesin one of 4 presented directions. Some working but the effect probably only be proper used one time.
        /// </summary>
        /// <param name="color"></param>
        /// <param name="direction"></param>
        /// <param name="waveDuration"></param>
        /// <param name="count"></param>
        /// <param name="columnFlashDuration"></param>
        public void HorizontalWaveMultiple(Color color, AuraHorizWaveMultiple.Direction direction, float waveDuration, float columnFlashDuration, int count, Action onComplete = null)
        {
            if (curEffect == Effect.HorizWaveMultiple)
            {
                return;
            }
            ResetNonPermanentEffect();
            curEffect = Effect.HorizWaveMultiple;

            AuraHorizWaveMultiple av = new AuraHorizWaveMultiple(this);
            av.Run(color, direction, waveDuration, columnFlashDuration, count,
                () => {
                    curEffect = Effect.None;
                    RestorePermanentEffect();
                    onComplete?.Invoke();
                });
        }

        /// <summary>
        /// Creates two vertical waves. One from the middle to the left and back to the middle. The other one form the middle to the right and back to the middle.
        /// </summary>
        /// <param name="color"></param>
        /// <param name="waveDuration"></param>
        /// <param name="columnFlashDuration"></param>
        public void VerticalSpreadAndBack(Color color, float waveDuration, float columnFlashDuration, Action onComplete = null)
        {
            if (curEffect == Effect.VertSpreadAndBack)
            {
                return;
            }
            ResetNonPermanentEffect();
            curEffect = Effect.VertSpreadAndBack;

            int mxW = AsusAuraController.kbW;
            // This is integer division. With an odd kbW such as 21, the left half is columns 0-9
            // and the right half is 10-20, one column longer, while both use the same per-column
            // gap.
            int mxWh = AsusAuraController.kbW / 2;
            float halfDuration = waveDuration / 2.0f;

            StartCoroutine(FlashKeyLines(Effect.VertWaveLeft,
                                        halfDuration / mxWh,
                                        columnFlashDuration,
                                        color,
                                        mxWh - 1,
                                        0,
                                        null));

            // Only the right-going half reports completion. If the left half is still running at
            // that point, the StopAllCoroutines below cuts it short.
            StartCoroutine(FlashKeyLines(Effect.VertWaveRight,
                                        halfDuration / mxWh,
                                        columnFlashDuration,
                                        color,
                                        mxWh,
                                        mxW - 1,
                                        () =>
                                        {
                                            StopAllCoroutines();
                                            // The return pass skips the outer columns flashed
                                            // last, kbW-1 and 0, and runs both halves inward,
                                            // ending at the middle columns mxWh and mxWh-1.
                                            StartCoroutine(FlashKeyLines(Effect.VertWaveLeft,
                                                        halfDuration / mxWh,
                                                        columnFlashDuration,
                                                        color,
                                                        mxW - 2,
                                                        mxWh,
                                                        null));

                                            StartCoroutine(FlashKeyLines(Effect.VertWaveRight,
                                                        halfDuration / mxWh,
                                                        columnFlashDuration,
                                                        color,
                                                        1,
                                                        mxWh - 1,
                                                        () => {
                                                            curEffect = Effect.None;
                                                            RestorePermanentEffect();
                                                            onComplete?.Invoke();
                                                        }));
                                        }));
        }

        /// <summary>
        /// Used to render the gif on the keyboard (stops any other effect running). Uses animation which seems to be problematic to use correctly.
        /// </summary>
        /// <param name="assetPath"></param>
        public void LoadGif(string assetPath)
        {
            if (curEffect == Effect.PlayGif)
            {
                return;
            }
            ResetNonPermanentEffect();
            curEffect = Effect.PlayGif;

            // Existing animation layers are cleared first so the new GIF layer is the only one
            // played.
            AsusAuraController.auraService.ClearDevAnimationLayers(AsusAuraController.perKeyKeyboardType);
            // assetPath is joined to Application.dataPath with "/", so "Gifs/a.gif" becomes
            // dataPath + "/Gifs/a.gif".
            AsusAuraController.auraService.CreateDevAnimationFullFrameLayerWithGIF(AsusAuraController.perKeyKeyboardType, Application.dataPath + "/" + assetPath, true);

            // RenderGif loops until StopGif or a reset stops all coroutines.
            StartCoroutine(RenderGif());
        }
        public void StopGif()
        {
            if (curEffect != Effect.PlayGif)
                return;

            // RenderGif is stopped before the keys are blacked, so no later animation update
            // repaints them.
            StopAllCoroutines();
            RestoreToBlack();
            curEffect = Effect.None;
            RestorePermanentEffect();
        }
        /* EFFECTS - right to left vertical line flash - end */

        /* GAME SPECIFIC EFFECTS - start */
        /// <summary>
        /// Used for representing any progress. Automatically destroys effect when full.
        /// </summary>
        /// <param name="color"></param>
        /// <param name="waveDuration"></param>
        /// <param name="columnFlashDuration"></param>
        public void ProgressBar(Color color, float waveDuration, float columnFlashDuration, Action onComplete = null)
        {
            if (curEffect == Effect.ProgressBar)//Stop duplicated effect
            {
                return;
            }
            ResetNonPermanentEffect();
            curEffect = Effect.ProgressBar;

            AuraProgressBarEffect apb = new AuraProgressBarEffect(this, color, waveDuration, columnFlashDuration);
            apb.Run(
                () => {
                    curEffect = Effect.None;
                    // Here the caller's callback runs before the permanent effect is redrawn, the
                    // reverse of the order in the wave effects.
                    onComplete?.Invoke();
                    RestorePermanentEffect();
                });
        }
        /// <summary>
        /// Used to represent damage done in a game and display info after defeat.
        /// </summary>
        /// <param name="color"></param>
        public void GameOverOfDamage(Color color, Action onComplete = null)
        {
            if (curEffect == Effect.GameOverOfDamage)//Stop duplicated effect
            {
                return;
            }
            ResetNonPermanentEffect();
            curEffect = Effect.GameOverOfDamage;

            // Start GameOverOfDamage
            AuraGameOverOfDamage agod = new AuraGameOverOfDamage(this);
            agod.Run(color, 
                () => {
                    curEffect = Effect.None;
                    // The caller's callback runs before the permanent effect is redrawn, as in
                    // ProgressBar.
                    onComplete?.Invoke();
                    RestorePermanentEffect();
                });
        }
        /* GAME SPECIFIC EFFECTS - end */

        /// <summary>
        /// Set one of the keys to diplay info about some X condition of some game element.
        /// </summary>
        /// <param name="color"></param>
        /// <param name="fillRatio"></param>
        /// <param name="direction"></param>
        public void CircleFill(Color color, float fillRatio, AuraCircleFillEffect.CircleFillDirection direction)
        {
            // The effect is recorded even when it is not drawn now, so RestorePermanentEffect can
            // redraw it after the running effect ends.
            curPermEffect = PermanentEffect.CircleFill;
            if (circleFillEffect == null)
            {
                // The effect is created lazily on first use and reused by later calls.
                circleFillEffect = new AuraCircleFillEffect(this);
            }

            // While a non-permanent effect runs, or permanent effects are disallowed, the values
            // are passed to Delay instead of being drawn.
            if (curEffect == Effect.None && AsusAuraController.isPermanentEffectsAllowed)
            {
                circleFillEffect.Fill(color, fillRatio, direction);
            }
            else
            {
                circleFillEffect.Delay(color, fillRatio, direction);
            }
        }

        /// <summary>
        /// Reset all avalible effects.
        /// </summary>
        /// <param name="resetLights"></param>
        public void ResetNonPermanentEffect(bool resetLights = true)
        {
            // When nothing is running, the keys are left untouched even if resetLights is true.
            if (curEffect == Effect.None)
                return;

            // A GIF is stopped through StopGif, which always blacks the keys and redraws the
            // permanent effect, whatever resetLights says.
            if (curEffect == Effect.PlayGif)
            {
                StopGif();
                return;
            }

            // Stopping the coroutines below also drops the running effect's completion callback,
            // which would have reset curEffect. This line resets it instead, and that callback's
            // onComplete never fires.
            curEffect = Effect.None;
            try
            {
                StopAllCoroutines();
            }
            catch
            {
                Debug.LogError("POSSIBLE PROBLEM WITH AURA");
            }
            finally
            {
                if (resetLights)
                    RestoreToBlack();
            }
            // Without the black reset, the permanent effect is drawn over whatever the stopped
            // effect left on the keys. With resetLights true it is not redrawn here, leaving the
            // keys to the effect the caller starts next.
            if (resetLights == false)
            {
                RestorePermanentEffect();
            }
        }
        public void ResetPermanentEffect()
        {
            curPermEffect = PermanentEffect.None;
            // Keys are blacked only when no non-permanent effect is running, so a running effect
            // is not overwritten. The circle fill object is kept for reuse.
            if (curEffect == Effect.None)
            {
                RestoreToBlack();
            }
        }
        public void ResetAllEffects()
        {
            // Permanent state is cleared first so that any redraw during the non-permanent reset,
            // as StopGif does, finds nothing to restore.
            ResetPermanentEffect();
            ResetNonPermanentEffect();
        }

        /// <summary>
        /// Didn't found any way to use this other than inside implemented effects. Allows user to flash multiple key lines programming way. Can be used to implement modified Aura effect.
        /// </summary>
        /// <param name="partialEffect"></param>
        /// <param name="timeBetweenLines"></param>
        /// <param name="lineFlashDuration"></param>
        /// <param name="color"></param>
        /// <param name="startIdx"></param>
        /// <param name="endIdx"></param>
        /// <param name="onComplete"></param>
        /// <returns></returns>
        public IEnumerator FlashKeyLines(Effect partialEffect, float timeBetweenLines, float lineFlashDuration, Color color, int startIdx, int endIdx, Action onComplete)
        {
            // The index rises for VertWaveRight and HorizWaveDown and falls for the other two, so
            // these values name the index direction.
            int inc;
            if (partialEffect == Effect.VertWaveRight)
            {
                inc = 1;
            }
            else if(partialEffect == Effect.VertWaveLeft)
            {
                inc = -1;
            }
            else if(partialEffect == Effect.HorizWaveDown)
            {
                inc = 1;
            }
            else
            {
                inc = -1;
            }

            // Only the four directional values VertWaveRight, VertWaveLeft, HorizWaveDown and
            // HorizWaveUp can satisfy this condition. With any other value, or a startIdx already
            // past endIdx, no iteration runs and onComplete is never invoked.
            for (int i = startIdx; ((partialEffect == Effect.VertWaveRight || partialEffect == Effect.HorizWaveDown) && i <= endIdx) || ((partialEffect == Effect.VertWaveLeft || partialEffect == Effect.HorizWaveUp) && i >= endIdx); i += inc)
            {
                // onComplete is attached to the flash of the last line, so it fires once that line
                // has faded back to black, not when this loop exits. No wait follows the last
                // line.
                if (i != endIdx)
                {
                    // The cast to uint requires every visited index to be non-negative.
                    StartCoroutine(FlashKeyLine(partialEffect, (uint)i, lineFlashDuration, color));
                    // The wait is counted in frame deltas. A gap of zero starts the next line in
                    // the same frame, and any positive gap lasts at least one frame.
                    for (float time = 0; time < timeBetweenLines; time += Time.deltaTime)
                        yield return null;
                }
                else
                {
                    StartCoroutine(FlashKeyLine(partialEffect, (uint)i, lineFlashDuration, color, onComplete));
                }
            }
        }

        /// <summary>
        /// Set the key line chosen by user to chosen color.
        /// </summary>
        /// <param name="partialEffect"></param>
        /// <param name="lineIndex"></param>
        /// <param name="color"></param>
        public void SetKeyLineColor(Effect partialEffect, uint lineIndex, Color color)
        {
            // For vertical effects lineIndex is a column and kbH keys are set along it. Otherwise
            // it is a row of kbW keys. The column is always the first coordinate, as in
            // SetAllKeysToColor.
            uint octr = (partialEffect == Effect.VertWaveRight || partialEffect == Effect.VertWaveLeft) ? (uint)AsusAuraController.kbH : (uint)AsusAuraController.kbW;
            uint inctr;

            for (inctr = 0; inctr < octr; inctr++)
            {
                if (partialEffect == Effect.VertWaveRight || partialEffect == Effect.VertWaveLeft)
                {
                    AsusAuraController.auraService.UpdateDevKeyLightRGB(AsusAuraController.perKeyKeyboardType, lineIndex, inctr, intc(color.r), intc(color.g), intc(color.b), 255);
                }
                else
                {
                    AsusAuraController.auraService.UpdateDevKeyLightRGB(AsusAuraController.perKeyKeyboardType, inctr, lineIndex, intc(color.r), intc(color.g), intc(color.b), 255);
                }
            }
        }

        /// <summary>
        /// Converts 0-1 color component to 0-255 component.
        /// </summary>
        /// <param name="colorComponentValue"></param>
        /// <returns></returns>
        public uint intc(float colorComponentValue)
        {
            // The value is truncated: 1.0 gives 255 and 0.5 gives 127. Components outside 0-1 are
            // not clamped.
            return (uint)(colorComponentValue * 255);
        }

        /// <summary>
        /// Sets all keys to chosen color.
        /// </summary>
        /// <param name="color"></param>
        public void SetAllKeysToColor(Color color)
        {
            uint octr;
            uint inctr;

            for (octr = 0; octr < AsusAuraController.kbW; octr++)
            {
                for (inctr = 0; inctr < AsusAuraController.kbH; inctr++)
                {
                    AsusAuraController.auraService.UpdateDevKeyLightRGB(AsusAuraController.perKeyKeyboardType, octr, inctr, intc(color.r), intc(color.g), intc(color.b), 255);
                }
            }
        }
        /// <summary>
        /// Changes color of all keys to black
        /// </summary>
        public void RestoreToBlack()
        {
            SetAllKeysToColor(Color.black);
        }

        /// <summary>
        /// It's a helper function for vertical spread wave. Needed to implement the spread and multiple vertical spread waves (this creates just one wave) Thanks to it the effect can be isolated confirming SOLID rules.
        /// </summary>
        /// <param name="color"></param>
        /// <param name="waveDuration"></param>
        /// <param name="columnFlashDuration"></param>
        /// <param name="onComplete"></param>
        public void OneVerticalSpreadWave(Color color, float waveDuration, float columnFlashDuration, Action onComplete)
        {
            // Same code as in Coroutines used to allow creation of multiple spreadWaveFillVert effect.
            int mxW = AsusAuraController.kbW;       // maximum width
            int mxWh = AsusAuraController.kbW / 2; // maximum width divided by two.

            // The fill effect is activated from the middle to the right and left side. Starting wave is from middle to right.
            StartCoroutine(
                FlashKeyLines(Effect.VertWaveRight,
                                waveDuration / mxWh,
                                columnFlashDuration,
                                color,
                                mxWh,
                                mxW - 1,
                                null)
                                );

            // The fill effect is activated afterwards on the left side.
            StartCoroutine(
                FlashKeyLines(Effect.VertWaveLeft,
                                waveDuration / mxWh,
                                columnFlashDuration,
                                color,
                                mxWh - 1,
                                0,
                                onComplete)
                                );
        }

        /// <summary>
        /// This changes no effect state, so the caller owns curEffect. Rows are visited from kbH-1
        /// down to 0, with a gap of waveDuration/kbH.
        /// </summary>
        public void OneHorizWaveUp(Color color, float waveDuration, float columnFlashDuration, Action onComplete)
        {
            int mxH = AsusAuraController.kbH;       // maximum height

            StartCoroutine(FlashKeyLines(Effect.HorizWaveUp,
                waveDuration / mxH,
                columnFlashDuration,
                color,
                mxH - 1,
                0,
                onComplete));
        }

        /// <summary>
        /// This changes no effect state. Rows are visited from 0 up to kbH-1, with a gap of
        /// waveDuration/kbH.
        /// </summary>
        public void OneHorizWaveDown(Color color, float waveDuration, float columnFlashDuration, Action onComplete)
        {
            int mxH = AsusAuraController.kbH;       // maximum height

            StartCoroutine(FlashKeyLines(Effect.HorizWaveDown,
                waveDuration / mxH,
                columnFlashDuration,
                color,
                0,
                mxH - 1,
                onComplete));
        }

        public void RestorePermanentEffect()
        {
            // When permanent effects are disallowed nothing is redrawn, but curPermEffect keeps
            // its value.
            if (!AsusAuraController.isPermanentEffectsAllowed)
                return;

            switch (curPermEffect)
            {
                case PermanentEffect.CircleFill:
                    circleFillEffect?.Restore();
                    break;
                case PermanentEffect.None:
                    break;
                default:
                    Debug.LogError("Unknown effect");
                    break;
            }

        }

        /// <summary>
        /// Fade in all keys using specified color
        /// </summary>
        /// <param name="color"></param>
        /// <param name="duration"></param>
        /// <returns></returns>
        public IEnumerator FadeInAllKeys(Color color, float duration)
        {
            for (float time = 0; time <= duration; time += Time.deltaTime)
            {
                float ratio = AnimHelper.EaseInSine(time / duration);
                SetAllKeysToColor(new Color(color.r * ratio, color.g * ratio, color.b * ratio));
                yield return null;
            }
            // The last loop step usually has a ratio below 1, so the full color is written once
            // more at the end.
            SetAllKeysToColor(color);
        }

        /// <summary>
        /// Fade out all keys to black from specified color
        /// </summary>
        /// <param name="color"></param>
        /// <param name="duration"></param>
        /// <returns></returns>
        public IEnumerator FadeOutAllKeys(Color color, float duration)
        {
            SetAllKeysToColor(color);
            for (float time = 0; time <= duration; time += Time.deltaTime)
            {
                float ratio = AnimHelper.EaseOutSine(1.0f - time / duration);
                SetAllKeysToColor(new Color(color.r * ratio, color.g * ratio, color.b * ratio));
                yield return null;
            }
            // The last loop step usually leaves some light, so black is written once more at the
            // end.
            SetAllKeysToColor(Color.black);
        }

        /// <summary>
        /// Pulses all keys between the chosen color and black, then calls onComplete.
        /// </summary>
        /// <param name="color"></param>
        /// <param name="halfPeriodDuration"></param>
        /// <param name="count"></param>
        /// <param name="startFromLit"></param>
        /// <param name="onComplete"></param>
        /// <returns></returns>
        public IEnumerator Pulse(Color color, float halfPeriodDuration, int count, bool startFromLit, Action onComplete)
        {
            // A count of 0 calls onComplete immediately. Each cycle takes 2 × halfPeriodDuration,
            // so 0.25 with a count of 3 lasts 1.5 s. The keys end black when startFromLit is true
            // and lit otherwise.
            for (int i = 0; i < count; i++)
            {
                if (startFromLit)
                {
                    SetAllKeysToColor(color);
                }
                else
                {
                    SetAllKeysToColor(Color.black);
                }
                yield return new WaitForSeconds(halfPeriodDuration);
                if (startFromLit)
                {
                    SetAllKeysToColor(Color.black);
                }
                else
                {
                    SetAllKeysToColor(color);
                }
                yield return new WaitForSeconds(halfPeriodDuration);
            }
            onComplete?.Invoke();
        }

        /// <summary>
        /// Flashes key line with chosen color. Modifies is on the basis of duration value. It's done so the effect is optimally called by different (lagging) computers.
        /// </summary>
        /// <param name="partialEffect"></param>
        /// <param name="lineIndex"></param>
        /// <param name="duration"></param>
        /// <param name="color"></param>
        /// <param name="onComplete"></param>
        /// <returns></returns>
        private IEnumerator FlashKeyLine(Effect partialEffect, uint lineIndex, float duration, Color color, Action onComplete = null)
        {
            // The line ramps from black to the color over duration/2 and back to black over the
            // other duration/2.
            float halfDuration = duration / 2.0f;
            bool forward = true; // lighting up hue
            float time = 0.0f;
            float ratio = 0.0f;
            float updateTimer = 0.0f;
            float updateTime = 1.0f / AsusAuraController.Instance.auraFPS;

            while (forward || ratio > 0)
            {
                if (forward)
                {
                    ratio = time / halfDuration;
                    // At the peak, time is reset and any overshoot is dropped, so full brightness
                    // lasts one frame and the falling half starts from zero.
                    if (time >= halfDuration)
                    {
                        forward = false;
                        ratio = 1.0f;
                        time = 0;
                    }
                }
                else
                {
                    ratio = 1.0f - time / halfDuration;
                    if (time >= halfDuration)
                    {
                        ratio = 0;
                    }
                }
                time += Time.deltaTime;
                updateTimer += Time.deltaTime;

                // Writes are throttled to one per 1/auraFPS seconds to limit SDK calls, e.g. about
                // every 33 ms at 30 fps. The peak and the end are always written, and the exact
                // float comparisons hold because 1 and 0 are assigned directly.
                if (ratio == 0.0f || ratio == 1.0f || updateTimer >= updateTime)
                {
                    Color col = Color.Lerp(Color.black, color, ratio);
                    SetKeyLineColor(partialEffect, lineIndex, col);
                    updateTimer = 0.0f;
                }

                yield return null;
            }

            SetKeyLineColor(partialEffect, lineIndex, Color.black);
            // onComplete is invoked only after the line has been set to black.
            onComplete?.Invoke();
        }

        /// <summary>
        /// Renders GIF loaded to the keyboard.
        /// </summary>
        /// <returns></returns>
        private IEnumerator RenderGif()
        {
            while (true)
            {
                // Each step waits for the frame end and then 1/auraFPS seconds, so updates come no
                // faster than auraFPS per second.
                yield return new WaitForEndOfFrame();
                AsusAuraController.auraService.UpdateDevAnimation(AsusAuraController.perKeyKeyboardType);
                yield return new WaitForSeconds(1.0f / AsusAuraController.Instance.auraFPS);
            }
        }
    }
}
