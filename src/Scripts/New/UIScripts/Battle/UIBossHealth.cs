using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Health bar of the boss of the room (battle HUD). A DrawHealthUI on the boss shows it and feeds its health.
/// </summary>
public class UIBossHealth : MonoBehaviour
{
	[Serializable]
	public class BossHealthProperty
	{
		[Tooltip("Полоса появляется только по вызову DrawHealthUI.Show")]
		public bool startHidden;

		[NonSerialized] public float limitHp;
		[NonSerialized] public UnitEnemy enemy;
	}

	public static UIBossHealth Inst { get; private set; }

	public GameObject view;
	public Image fillBar;
	public UIText healthText;

	public UnitEnemy enemy { get; private set; }

	private BossHealthProperty currentProperty;
	private float currentHp;
	private bool isScreenActive = true;

	void Awake()
	{
		Inst = this;
		ApplyView();
	}

	void OnDestroy()
	{
		if (Inst == this)
		{
			Inst = null;
		}
	}

	public void ShowHealth(BossHealthProperty property)
	{
		currentProperty = property;
		enemy = property.enemy;
		UpdateBar();
		ApplyView();
	}

	public void HideHealth()
	{
		currentProperty = null;
		enemy = null;
		ApplyView();
	}

	public void BoossDie()
	{
		currentHp = 0;
		UpdateBar();
		HideHealth();
	}

	public void UpdateBossHP(float hp)
	{
		currentHp = hp;
		UpdateBar();
	}

	/// <summary> The battle screen is shown: the bar may be seen </summary>
	public void ActiveScreen()
	{
		isScreenActive = true;
		ApplyView();
	}

	/// <summary> The battle screen is hidden </summary>
	public void DisableScreen()
	{
		isScreenActive = false;
		ApplyView();
	}

	private void UpdateBar()
	{
		if (currentProperty == null || currentProperty.limitHp <= 0)
		{
			return;
		}

		if (fillBar != null)
		{
			fillBar.fillAmount = Mathf.Clamp01(currentHp / currentProperty.limitHp);
		}
		if (healthText != null)
		{
			healthText.SetText(Mathf.CeilToInt(currentHp) + "/" + Mathf.CeilToInt(currentProperty.limitHp));
		}
	}

	private void ApplyView()
	{
		if (view != null)
		{
			view.SetActive(isScreenActive && currentProperty != null);
		}
	}
}
