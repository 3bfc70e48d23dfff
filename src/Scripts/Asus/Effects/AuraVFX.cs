/*
 * For the local player only, this forwards health changes, hits and death to the
 * AsusAuraController singleton. Lost health is shown as a percentage fill from the outside, each
 * hit flashes while the player is alive, and death plays the game-over effect. Reinitialize drops
 * its old subscriptions before adding new ones, so calling it again (after a resurrection) does
 * not double the handlers. OnDestroy unsubscribes and resets the fill.
 */
using UnityEngine;

namespace AsusAuraEffects
{
    /// <summary>
    /// Lights the ASUS Aura devices to follow the local player: the health lost closes in from the keyboard's edges
    /// (a glow on the other devices), each hit flashes every device and death plays the game over effect.
    /// </summary>
    public class AuraVFX : MonoBehaviour
    {
        [Tooltip("Цвет потерянного здоровья")]
        [SerializeField] private Color lostHealthColor = new Color(0.6f, 0f, 0f);
        [Tooltip("Цвет вспышки при получении урона")]
        [SerializeField] private Color damageColor = Color.red;
        [Tooltip("Цвет эффекта смерти")]
        [SerializeField] private Color gameOverColor = Color.red;

        private UnitPlayer player;
        private PlayerStatsManager stats;

        private void Start()
        {
            player = GetComponent<UnitPlayer>();
            Reinitialize();
        }

        private void OnDestroy()
        {
            Unsubscribe();

            if (IsLocalPlayer && AsusAuraController.Instance != null)
                AsusAuraController.Instance.ResetCircleFill();
        }

        /// <summary>
        /// (Re)connects to the player's stats and shows the current health (after a resurrection).
        /// </summary>
        public void Reinitialize()
        {
            // Unsubscribing first keeps repeated calls from stacking handlers on the same events.
            Unsubscribe();

            if (player == null)
                player = GetComponent<UnitPlayer>();
            // A remote copy of a player in multiplayer leaves the devices alone.
            if (player == null || !IsLocalPlayer)
                return;

            stats = player.playerStatsManager;
            if (stats == null)
                return;

            stats.health.OnChange += ShowHealth;
            stats.OnGetDamage += ShowDamage;
            player.OnDie += ShowGameOver;

            // The current health is shown right away instead of waiting for its next change.
            ShowHealth(stats.health.Value);
        }

        /// <summary>
        /// In single player, any player counts as local.
        /// </summary>
        private bool IsLocalPlayer => player != null && (!ZoneManager.IsMultiplayer || player.IsControlledLocally);

        private void Unsubscribe()
        {
            if (stats != null)
            {
                stats.health.OnChange -= ShowHealth;
                stats.OnGetDamage -= ShowDamage;
            }
            if (player != null)
                player.OnDie -= ShowGameOver;

            // Clearing stats makes ShowHealth do nothing until Reinitialize connects again.
            stats = null;
        }

        private void ShowHealth(float health)
        {
            var aura = AsusAuraController.Instance;
            if (aura == null || stats == null)
                return;

            float limit = stats.healthLimit.Value;
            // For example, health 30 of a limit of 120 gives a ratio of 0.25 and 75 percent lost.
            // A limit of 0 counts as 100 percent lost.
            float healthRatio = limit > 0f ? Mathf.Clamp01(health / limit) : 0f;
            int lostPercent = Mathf.RoundToInt((1f - healthRatio) * 100f);

            aura.CircleFillFromOutside(lostPercent, lostHealthColor);
        }

        private void ShowDamage()
        {
            if (AsusAuraController.Instance != null && !player.isDead)
                AsusAuraController.Instance.LightFlash(damageColor);
        }

        private void ShowGameOver()
        {
            if (AsusAuraController.Instance != null)
                AsusAuraController.Instance.GameOverOfDamage(gameOverColor);
        }
    }
}
