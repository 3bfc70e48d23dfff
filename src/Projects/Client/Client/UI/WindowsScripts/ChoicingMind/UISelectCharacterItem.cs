/*
 * Button for one character on the selection screen. Alienist, Medium and Veteran start
 * non-interactable until SetAsUnlocked shows their portrait and localized name. Selecting any
 * button swaps its background and broadcasts it through the static OnCharacterItemSelected event;
 * deselecting restores the background.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Localization;

public class UISelectCharacterItem : Button
{
	public CharacterType character;
	public Image mainBG;
	public Image charBG;
	public UIText charName;
	public Sprite charSprite;
	public Sprite mainBGSelected;
	public Sprite mainBGDefault;

	public static Action<UISelectCharacterItem> OnCharacterItemSelected;

	protected override void Awake()
	{
		base.Awake();

		// Other characters keep the interactable value set on the component.
		if (character == CharacterType.Alienist || character == CharacterType.Medium || character == CharacterType.Veteran)
			interactable = false;
	}

	public override void OnSelect(BaseEventData eventData)
	{
		base.OnSelect(eventData);
		mainBG.sprite = mainBGSelected;
		// Raised for locked and unlocked items alike; listeners decide whether the choice counts.
		OnCharacterItemSelected?.Invoke(this);
	}

	public override void OnDeselect(BaseEventData eventData)
	{
		base.OnDeselect(eventData);
		mainBG.sprite = mainBGDefault;
	}

	public void SetAsUnlocked()
	{
		charBG.sprite = charSprite;
		charName.text = CharTypeToLocalizationName(character);
		interactable = true;
	}

	/// <summary>
	/// MummyPrologue and any unlisted type get an empty name.
	/// </summary>
	private string CharTypeToLocalizationName(CharacterType charType)
	{
		switch (charType)
		{
			case CharacterType.Detective:
				return LocalizationManager.GetText(10001);
			case CharacterType.Professor:
				return LocalizationManager.GetText(10002);
			case CharacterType.Witch:
				return LocalizationManager.GetText(10003);
			case CharacterType.Veteran:
				return LocalizationManager.GetText(10004);
			case CharacterType.Medium:
				return LocalizationManager.GetText(10005);
			case CharacterType.Alienist:
				return LocalizationManager.GetText(10006);
			case CharacterType.MummyPrologue:
			default:
				return string.Empty;
		}
	}
}
