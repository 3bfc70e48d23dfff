using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mind (sanity) of the player on the battle HUD: a bar that follows the mind stat and flashes when the mind is hurt.
/// </summary>
public class UIMindView : MonoBehaviour
{
	public Image fillBar;
	public Image damageFlash;
	public float flashTime = 0.3f;

	private PlayerStatsManager subscribedStats;
	private float flashTimer;

	void Update()
	{
		var player = PlayerManager.instancePlayer;
		if (player == null || player.playerStatsManager == null)
		{
			return;
		}

		var stats = player.playerStatsManager;
		if (stats != subscribedStats)
		{
			Unsubscribe();
			subscribedStats = stats;
			subscribedStats.OnMindDamage += OnMindDamage;
		}

		if (fillBar != null && stats.mindLimit.Value > 0)
		{
			fillBar.fillAmount = Mathf.Clamp01(stats.mind.Value / stats.mindLimit.Value);
		}

		if (flashTimer > 0)
		{
			flashTimer -= Time.unscaledDeltaTime;
			SetFlash(Mathf.Clamp01(flashTimer / flashTime));
		}
	}

	private void OnMindDamage()
	{
		flashTimer = flashTime;
		SetFlash(1f);
	}

	/// <summary> The battle screen is hidden: stop the flash </summary>
	public void OnHide()
	{
		flashTimer = 0;
		SetFlash(0);
	}

	private void SetFlash(float alpha)
	{
		if (damageFlash != null)
		{
			var color = damageFlash.color;
			color.a = alpha;
			damageFlash.color = color;
		}
	}

	private void Unsubscribe()
	{
		if (subscribedStats != null)
		{
			subscribedStats.OnMindDamage -= OnMindDamage;
			subscribedStats = null;
		}
	}

	void OnDestroy()
	{
		Unsubscribe();
	}
}
