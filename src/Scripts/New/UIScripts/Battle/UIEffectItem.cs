using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Icon of one effect acting on the player (battle HUD and inventory): the icon and its fill.
/// </summary>
public class UIEffectItem : MonoBehaviour
{
	public Image back;
	public Image filledIco;

	public ISpecialEffect effect { get; private set; }

	public void Init(Sprite icon, ISpecialEffect effect)
	{
		InitForInventory(icon, 1f, effect);
	}

	/// <summary> Copy of an item of the battle screen shown in the inventory </summary>
	public void InitForInventory(Sprite icon, float fillAmount, ISpecialEffect effect)
	{
		this.effect = effect;
		if (back != null)
		{
			back.sprite = icon;
		}
		if (filledIco != null)
		{
			filledIco.sprite = icon;
			filledIco.fillAmount = fillAmount;
		}
	}
}
