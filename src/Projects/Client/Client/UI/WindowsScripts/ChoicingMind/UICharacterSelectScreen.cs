/*
 * Lets the player pick a character on a paused screen. The unlocked list starts with three
 * defaults and grows with the profile's characters and with every player change. Buttons whose
 * character is on the list get unlocked. While the screen is open, selection events from the
 * buttons record the choice. Close switches the player only when the choice differs from the
 * current character, then returns to the battle screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UICharacterSelectScreen : UIScreenTemplate
{
	public UISelectCharacterItem selectItemPrefab;
	public RectTransform buttonsGroupRT;
	public RectTransform content;
	public RectTransform root;
	public UIScreenDescriptionInpuKey close;

	public UISelectCharacterItem[] charButtons;
	private CharacterType selectedCharacter;
	public static Action OnCloseWindow;

	/// <summary>
	/// Characters that are selectable even without profile data.
	/// </summary>
	private List<CharacterType> _unlockedChars = new List<CharacterType>() { CharacterType.Detective, CharacterType.Witch, CharacterType.Professor };

	public override void Init()
	{
		base.Init();
		InitInputActions(new UIScreenInputAction(Close, InterfaceActionKey.Back));
		InitDescriptionKey(close);
		navigation.InitSelectGroup(charButtons);
		isControlInput = true;

		foreach (CharacterSaveData c in PlayerProfileController.Profile.characters)
		{
			AddNewCharToUnlockedList(c.character);
		}
		CheckCharButtonUnlockNeed();

		// Paired with the removal in OnDestroy.
		PlayerManager.OnPlayerChanged += OnPlayerChangedAction;
	}

	protected override void OnShow(UIScreenArgs screenArgs = null)
	{
		navigation.EnableGroup(gameObject);
		GamePlayStateManager.Inst.SetPause(true);
		GamePlayStateManager.Inst.DisableInput();
		// Subscribed only while the screen is open; Close removes it.
		UISelectCharacterItem.OnCharacterItemSelected += OnItemSelected;
		// Each opening starts from the active character, so closing without picking changes
		// nothing.
		selectedCharacter = PlayerProfileController.CurrentCharacter;
		GlobalInputManager.SetActiveCursor(CursorType.UI);

		EnableInput(true);

		UISoundsManager.Instance.PlayUISound(Sounds.UISoundClipType.UIScreen);
	}

	public void Close()
	{
		DisableInput();
		CheckChangePlayer();
		UISelectCharacterItem.OnCharacterItemSelected -= OnItemSelected;
		OnCloseWindow?.Invoke();
		GameplayUIManager.Inst.Show(UIScreenName.Battle, null);
	}

	private void OnItemSelected(UISelectCharacterItem button)
	{
		// Selecting a locked button leaves the choice unchanged.
		if (_unlockedChars.Contains(button.character))
		{
			selectedCharacter = button.character;
		}
	}

	private void CheckChangePlayer()
	{
		if (PlayerProfileController.CurrentCharacter != selectedCharacter)
		{
			PlayerManager.Inst.ChangePlayer(selectedCharacter);
		}
	}
	private void AddNewCharToUnlockedList(CharacterType newChar)
	{
		// MummyPrologue is never added, so its button is never unlocked here.
		if (newChar == CharacterType.MummyPrologue)
		{
			return;
		}
		if (_unlockedChars.Contains(newChar)) return;
		_unlockedChars.Add(newChar);
	}

	/// <summary>
	/// Only unlocks buttons; a button is never locked again.
	/// </summary>
	private void CheckCharButtonUnlockNeed()
	{
		foreach (UISelectCharacterItem c in charButtons)
		{
			if (_unlockedChars.Contains(c.character))
			{
				c.SetAsUnlocked();
			}
		}
	}

	private void OnPlayerChangedAction()
	{
		AddNewCharToUnlockedList(PlayerManager.instancePlayer.charType);
		CheckCharButtonUnlockNeed();
	}

	private void OnDestroy()
	{
		PlayerManager.OnPlayerChanged -= OnPlayerChangedAction;
	}
}
