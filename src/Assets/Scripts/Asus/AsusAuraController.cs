/*
 * A single persistent object that connects to the lighting SDK wrapper, finds which lighting
 * hardware is present, and turns game-level lighting requests into calls on per-key keyboard
 * effects, non-keyboard device effects or a whole-system effect. Start builds AsusAuraService and
 * enters SDK mode. InitPerKeyKeyboard and InitDevices then fill the static flags, sizes and device
 * table, and Activate reads those flags to decide whether the controller becomes active. Most
 * effect methods check IsActive and then call AuraKeyboardEffect and/or AuraNonKeyboardEffect
 * according to isPerKeyKeyboard and isDevices, so the keyboard and other devices can get different
 * effects for the same request. The hardware state is static so the effect components can read it,
 * and on quit effects are reset and SDK mode is exited.
 */
using System;
using System.Collections.Generic;
using AsusAuraWrapper;
using UnityEngine;

namespace AsusAuraEffects
{
    public class AsusAuraController : MonoBehaviour
    {
        /// <summary>
        /// Read by AuraAllDevicesEffect as 1 / auraFPS; at 25 a flash pushes a colour at most every
        /// 0.04 s between its start, peak and end frames.
        /// </summary>
        [Tooltip("Update time (times per second)")]
        public float auraFPS = 25;

        [Tooltip("Test color")]
        public Color testColor;

        [Tooltip("Test fill percent")]
        public int testFill;

        public float t1;
        public float t2;

        /// <summary>
        /// Type codes probed in this order by InitPerKeyKeyboard; the first one the service reports
        /// as per-key is chosen.
        /// </summary>
        private readonly uint[] perKeyKeyboardTypes = {
            524288u,
            528384u
        };

        /// <summary>
        /// Type codes queried by InitDevices; only those reporting at least one light end up in
        /// devices, and since Add throws on a repeated key, codes here must stay unique.
        /// </summary>
        private readonly uint[] supportedDevices = {
            589824u,
            524289u,
            528385u,
            593920u,
            405504u,
            409600u,
            458752u,
            655360u,
            659456u,
            720896u,
            786432u,
            790528u,
            917504u,
            917505u,
            983040u,
            401408u,
            397312u,
            856064u,
            327680u,
            65536u,
            393216u,
            69632u,
            77824u,
            81920u,
            131072u,
            196608u,
            262144u,
            266240u,
            270336u,
            73728u
        };

        /// <summary>
        /// Static so effect components can send commands directly; it stays null when construction
        /// fails in Start.
        /// </summary>
        public static AsusAuraService auraService = null;

        public static bool isPerKeyKeyboard { get; private set; }
        public static uint perKeyKeyboardType { get; private set; }
        /// <summary>
        /// Grid size the service reports for the chosen keyboard type; left at 0 when no per-key
        /// keyboard is found.
        /// </summary>
        public static int kbW { get; private set; }
        public static int kbH { get; private set; }

        /// <summary>
        /// Maps each found device type code to its light count, rebuilt by InitDevices.
        /// </summary>
        public static Dictionary<uint, uint> devices { get; private set; }
        public static bool isDevices { get; private set; }

        /// <summary>
        /// Defaults to false and changes only through AllowPermanentEffects and
        /// DisallowPermanentEffects while the controller is active.
        /// </summary>
        public static bool isPermanentEffectsAllowed { get; private set; }

        private bool isInit;
        private bool isActive;

        public static AsusAuraController Instance { get; private set; }

        private void Awake()
        {
            // The first instance wins and later duplicates destroy themselves, so the static state
            // belongs to one object that survives scene loads.
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        private void Start()
        {
            // Skips setup when this instance has already connected.
            if (auraService != null && isInit)
                return;

            // If the wrapper cannot be constructed, isInit stays false and every method guarded by
            // isInit or IsActive returns early.
            try
            {
                auraService = new AsusAuraService();
            }
            catch (Exception)
            {
                Debug.Log("Aura service is not initialized");
                return;
            }
            
            DebugHelper.Colorise("Aura service initialized");
            isInit = true;
            // SDK mode is entered before the probes, and the probes run before Activate because
            // Activate decides only from the flags they set.
            auraService.EnterSDKMode();

            InitPerKeyKeyboard();
            InitDevices();
            Activate();
        }

        private void OnApplicationQuit()
        {
            // Only undoes setup after Start succeeded, since auraService may otherwise be null.
            if (!isInit)
                return;
            Deactivate();
            auraService.ExitSDKMode();
        }

        private void Update()
        {
        }

        public void Activate()
        {
            if (!isInit)
                return;

            // With no hardware found, IsActive stays false, so all effect methods become no-ops,
            // although SDK mode stays entered until quit.
            if (!isPerKeyKeyboard && !isDevices)
            {
                DebugHelper.Green("No aura devices found. Deactivating service.");
                isActive = false;
                return;
            }

            isActive = true;
            auraService.SetAllLightsToColor(0, 0, 0, 255);
        }

        /// <summary>
        /// With exceptPermanent false, permanent effects are cleared first, then
        /// AuraAllDevicesEffect stops its coroutines and blackens every light.
        /// </summary>
        public void ResetAllEffects(bool exceptPermanent = false)
        {
            if (!isInit || auraService == null)
                return;

            if (!exceptPermanent)
                ResetPermanentEffect();

            AuraAllDevicesEffect.Instance.ResetEffects();
        }

        public void ResetPermanentEffect()
        {
            if (!isInit || auraService == null)
                return;

            if (isPerKeyKeyboard)
                AuraKeyboardEffect.Instance.ResetPermanentEffect();

            if (isDevices)
                AuraNonKeyboardEffect.Instance.ResetPermanentEffect();
        }

        public void Deactivate()
        {
            if (!isInit || auraService == null)
                return;
            AuraAllDevicesEffect.Instance.ResetEffects();
            isActive = false;
        }

        public bool IsActive
        {
            // True only after Start succeeded and Activate found hardware.
            get { return isInit && isActive; }
        }

        /// <summary>
        /// Reads the inspector testColor and has no IsActive check, so it relies on auraService
        /// already existing.
        /// </summary>
        public void TestColor()
        {
            var c = testColor;
            auraService.SetAllLightsToColor(intc(c.r), intc(c.g), intc(c.b), 255);
        }

        /// <summary>
        /// The keyboard gets a directional wave, while other devices get a plain Wave. The numeric
        /// arguments are passed unchanged to the effect classes.
        /// </summary>
        public void VerticalWaveRight(Color c)
        {
            if (!IsActive)
                return;

            if (isPerKeyKeyboard)
                AuraKeyboardEffect.Instance.VerticalWaveRight(c, 0.5f, 0.25f);

            if (isDevices)
                AuraNonKeyboardEffect.Instance.Wave(c, 0.5f, 0.5f);
        }

        public void VerticalWaveLeft(Color c)
        {
            if (!IsActive)
                return;

            if (isPerKeyKeyboard)
                AuraKeyboardEffect.Instance.VerticalWaveLeft(c, 0.5f, 0.25f);

            if (isDevices)
                AuraNonKeyboardEffect.Instance.Wave(c, 0.5f, 0.5f);
        }

        public void HorizontalWaveDown(Color c)
        {
            if (!IsActive)
                return;

            if (isPerKeyKeyboard)
                AuraKeyboardEffect.Instance.HorizontalWaveDown(c, 0.5f, 0.25f);

            if (isDevices)
                AuraNonKeyboardEffect.Instance.Wave(c, 0.5f, 0.5f);
        }

        public void HorizontalWaveUp(Color c)
        {
            if (!IsActive)
                return;

            if (isPerKeyKeyboard)
                AuraKeyboardEffect.Instance.HorizontalWaveUp(c, 0.5f, 0.25f);

            if (isDevices)
                AuraNonKeyboardEffect.Instance.Wave(c, 0.5f, 0.5f);
        }

        /// <summary>
        /// For the two-way and spread variants below, non-keyboard devices get ShuttleWave instead
        /// of Wave.
        /// </summary>
        public void HorizontalWaveDownAndUp(Color c)
        {
            if (!IsActive)
                return;

            if (isPerKeyKeyboard)
                AuraKeyboardEffect.Instance.HorizontalWaveDownAndUp(c, 1, 0.25f);

            if (isDevices)
                AuraNonKeyboardEffect.Instance.ShuttleWave(c, 0.5f, 0.5f);
        }

        public void VerticalWaveRightAndLeft(Color c)
        {
            if (!IsActive)
                return;

            if (isPerKeyKeyboard)
                AuraKeyboardEffect.Instance.VerticalWaveRightAndLeft(c, 0.5f, 0.25f);

            if (isDevices)
                AuraNonKeyboardEffect.Instance.ShuttleWave(c, 0.5f, 0.5f);
        }

        public void VerticalSpreadWave(Color c)
        {
            if (!IsActive)
                return;

            if (isPerKeyKeyboard)
                AuraKeyboardEffect.Instance.VerticalSpreadWave(c, 0.5f, 0.25f);

            if (isDevices)
                AuraNonKeyboardEffect.Instance.ShuttleWave(c, 0.5f, 0.5f);
        }

        public void VerticalSpreadWaveMulti(Color c, int count)
        {
            if (!IsActive)
                return;

            if (isPerKeyKeyboard)
                AuraKeyboardEffect.Instance.VerticalSpreadWaveMultiple(c, 0.15f, 0.05f, 3);

            if (isDevices)
                AuraNonKeyboardEffect.Instance.ShuttleWave(c, 0.15f, 0.1f);
        }

        public void VerticalSpreadAndBack(Color c)
        {
            if (!IsActive)
                return;

            if (isPerKeyKeyboard)
                AuraKeyboardEffect.Instance.VerticalSpreadAndBack(c, 0.5f, 0.25f);
            
            if (isDevices)
                AuraNonKeyboardEffect.Instance.ShuttleWave(c, 0.5f, 0.5f);
        }

        public void HorizWaveMulti(Color c, AuraHorizWaveMultiple.Direction direction, int count)
        {
            if (!IsActive)
                return;

            if (isPerKeyKeyboard)
                AuraKeyboardEffect.Instance.HorizontalWaveMultiple(c, direction, 0.15f, 0.1f, count);

            if (isDevices)
                AuraNonKeyboardEffect.Instance.ShuttleWave(c, 0.5f, 0.5f);
        }

        /// <summary>
        /// The whole-system flash replaces per-device effects for its duration. The callback
        /// restores each group's permanent effect when the flash finishes. A request made while a
        /// flash is running is ignored by Flash.
        /// </summary>
        public void LightFlash(Color c)
        {
            if (!IsActive)
                return;

            AuraAllDevicesEffect.Instance.Flash(c, 0.5f, () =>
            {
                if (isPerKeyKeyboard)
                {
                    AuraKeyboardEffect.Instance.RestorePermanentEffect();
                }
                if (isDevices)
                {
                    AuraNonKeyboardEffect.Instance.RestorePermanentEffect();
                }
            });
        }

        public void LoadGif(string assetPath)
        {
            // GIF playback exists only for the per-key keyboard, so other devices are left alone.
            if (!IsActive || !isPerKeyKeyboard)
                return;
            AuraKeyboardEffect.Instance.LoadGif(assetPath);
        }

        public void LoadTestGif()
        {
            if (!IsActive || !isPerKeyKeyboard)
                return;
            AuraKeyboardEffect.Instance.LoadGif("Resources/Aura/colorful.gif");
        }

        public void ProgressBar(Color c)
        {
            if (!IsActive)
                return;

            if (isPerKeyKeyboard)
                AuraKeyboardEffect.Instance.ProgressBar(c, 0.25f, 0.1f);

            if (isDevices)
                AuraNonKeyboardEffect.Instance.ProgressBar(c, 10, 2);
        }

        public void FillProgressBar(Color c)
        {
            if (!IsActive)
                return;

            // Clears every effect, permanent ones included, before painting all lights one solid
            // colour.
            ResetAllEffects();
            auraService.SetAllLightsToColor(intc(c.r), intc(c.g), intc(c.b), 255);
        }

        public void GameOverOfDamage(Color c)
        {
            if (!IsActive)
                return;

            // Everything is reset first so the game-over effect starts from black on both device
            // groups.
            ResetAllEffects();
            
            if (isPerKeyKeyboard)
                AuraKeyboardEffect.Instance.GameOverOfDamage(c);
            
            if (isDevices)
                AuraNonKeyboardEffect.Instance.ProgressBar(c, 1, 0.25f);
        }

        public void CircleFillFromInside(int percent, Color color)
        {
            if (!IsActive)
                return;

            // The percent becomes a 0..1 fraction, so 75 gives 0.75. The keyboard fills a circle
            // from the centre, while other devices get a glow at that strength.
            if (isPerKeyKeyboard)
                AuraKeyboardEffect.Instance.CircleFill(color, (float) percent / 100,
                    AuraCircleFillEffect.CircleFillDirection.FromCenter);

            if (isDevices)
                AuraNonKeyboardEffect.Instance.GlowEffect(color, (float) percent / 100);
        }

        public void CircleFillFromOutside(int percent, Color color)
        {
            DebugHelper.Green("CircleFillFromOutside");
            
            if (!IsActive)
                return;

            if (isPerKeyKeyboard)
                AuraKeyboardEffect.Instance.CircleFill(color, (float) percent / 100,
                    AuraCircleFillEffect.CircleFillDirection.FromEdges);
            
            if (isDevices)
                AuraNonKeyboardEffect.Instance.GlowEffect(color, (float) percent / 100);
        }

        /// <summary>
        /// Clears each group through ResetPermanentEffect, the same call ResetPermanentEffect uses.
        /// </summary>
        public void ResetCircleFill()
        {
            if (!IsActive)
                return;

            if (isPerKeyKeyboard)
                AuraKeyboardEffect.Instance.ResetPermanentEffect();
            
            if (isDevices)
                AuraNonKeyboardEffect.Instance.ResetPermanentEffect();
        }

        public void MenuActivity()
        {
            // The Color32 is implicitly converted to a 0..1 Color, so 35 becomes about 0.137
            // before LightFlash scales it back.
            var c = new Color32(35, 0, 67, 255);
            if (!IsActive)
                return;
            LightFlash(c);
        }

        public void DisallowPermanentEffects()
        {
            DebugHelper.Green("DisallowPermanentEffects");
            
            // While inactive, the flag keeps its previous value.
            if (!IsActive)
                return;
            
            isPermanentEffectsAllowed = false;
        }

        public void AllowPermanentEffects()
        {
            DebugHelper.Green("AllowPermanentEffects");
            
            if (!IsActive)
                return;
            
            // Setting the flag before restoring lets the restored permanent effects be shown right
            // away.
            isPermanentEffectsAllowed = true;
            
            if (isPerKeyKeyboard)
                AuraKeyboardEffect.Instance.RestorePermanentEffect();

            if (isDevices)
                AuraNonKeyboardEffect.Instance.RestorePermanentEffect();
        }

        /// <summary>
        /// isPerKeyKeyboard is overwritten on each probe. It ends true only when a match triggers
        /// the break, and otherwise holds the last probe's false.
        /// </summary>
        private void InitPerKeyKeyboard()
        {
            foreach (var t in perKeyKeyboardTypes)
            {
                isPerKeyKeyboard = auraService.IsPerkeyDevice(t);
                if (!isPerKeyKeyboard)
                    continue;

                perKeyKeyboardType = t;
                kbW = auraService.GetDevWidth(t);
                kbH = auraService.GetDevHeight(t);
                break;
            }
        }

        /// <summary>
        /// A fresh dictionary is built on each call. Because the light count is unsigned, the &lt;=
        /// 0 test skips only devices reporting zero lights.
        /// </summary>
        private void InitDevices()
        {
            devices = new Dictionary<uint, uint>();
            foreach (var device in supportedDevices)
            {
                var lightCount = auraService.GetDevKeyLightCount(device);
                if (lightCount <= 0)
                    continue;

                devices.Add(device, lightCount);
            }

            isDevices = devices.Count > 0;
        }

        /// <summary>
        /// Maps a 0..1 component to 0..255 by truncation, so 1.0 gives 255 and 0.5 gives 127.
        /// </summary>
        private uint intc(float colorComponentValue)
        {
            return (uint) (colorComponentValue * 255);
        }
    }
}
