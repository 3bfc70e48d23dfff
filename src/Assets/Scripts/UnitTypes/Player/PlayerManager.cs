/*
 * Creates the local player character and swaps it for another investigator. Prefabs and settings
 * are looked up by CharacterType in the characters list. InstantiatePlayer builds the profile's
 * character at the origin. ChangePlayer first raises OnPlayerDisabled and saves the old
 * character's stats to the profile. It then records the old character's place, room, facing and
 * death handler and destroys it. Next it records the new type, builds the new character and
 * restores those onto it, loading its stats from the profile. OnPlayerChanged comes last.
 */
using System;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

/// <summary>
/// Settings of one playable character: its prefab, its spell icons for the HUD and its traumas.
/// </summary>
[Serializable]
public class PlayerCharacterSettings
{
	public CharacterType character;
	[Tooltip("Префаб персонажа (с компонентом UnitPlayer)")]
	public GameObject prefab;
	[Tooltip("Иконки заклинаний персонажа")]
	public CharacterSpellsIcons spellsIconsSettings;
	[Tooltip("Травмы персонажа")]
	public TraumaSettings traumaSettings = new TraumaSettings { traumaEffects = new List<GlobalEffectsContainer>() };
}

/// <summary>
/// Creates the local player character of the gameplay scene and swaps it for another investigator.
/// </summary>
public class PlayerManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; a second PlayerManager destroys its own object and leaves this reference
	/// unchanged.
	/// </summary>
	public static PlayerManager Inst { get; private set; }

	/// <summary>
	/// The local player character.
	/// </summary>
	public static UnitPlayer instancePlayer;

	/// <summary>
	/// The player character was created (once, at the start of the zone).
	/// </summary>
	public static event Action OnPlayerInstalled;
	/// <summary>
	/// The current player character is about to be replaced: unsubscribe from it.
	/// </summary>
	public static event Action OnPlayerDisabled;
	/// <summary>
	/// A new player character replaced the previous one: subscribe to instancePlayer.
	/// </summary>
	public static event Action OnPlayerChanged;

	[Tooltip("Персонажи, доступные для игры")]
	[SerializeField] private List<PlayerCharacterSettings> characters = new List<PlayerCharacterSettings>();

	[Header("Воскрешение")]
	[Tooltip("На сколько уменьшается рассудок при воскрешении после смерти от безумия")]
	public float mpDecrease = 20f;

	[Header("Смерть от паразитов")]
	[Tooltip("Сколько паразитов разбегается при смерти")]
	public int numParasitesOnDeath = 3;
	[Tooltip("Префаб паразита, разбегающегося при смерти")]
	public GameObject parasiteNPC;
	[Tooltip("Время показа разбегающихся паразитов, сек")]
	public float pstDeathShowTime = 2f;

	public PlayerCharacterSettings CurrentCharacterSettings
	{
		// Null when the list has no entry for the profile's current character.
		get { return GetCharacterSettings(PlayerProfileController.CurrentCharacter); }
	}

	public TraumaSettings CurrentCharacterTraumaSettings
	{
		get
		{
			var settings = CurrentCharacterSettings;
			// Never returns null: without settings a new TraumaSettings is made on every call and
			// is not stored in the list.
			TraumaSettings trauma = settings != null ? settings.traumaSettings : new TraumaSettings();
			if (trauma.traumaEffects == null)
			{
				trauma.traumaEffects = new List<GlobalEffectsContainer>();
			}
			return trauma;
		}
	}

	private void Awake()
	{
		if (Inst != null && Inst != this)
		{
			Debug.LogWarning("PlayerManager: second instance " + name + " is destroyed");
			Destroy(gameObject);
			return;
		}
		Inst = this;
	}

	private void OnDestroy()
	{
		// Only the registered instance clears Inst, so destroying a rejected duplicate leaves the
		// real one in place.
		if (Inst == this)
		{
			Inst = null;
		}
	}

	public PlayerCharacterSettings GetCharacterSettings(CharacterType character)
	{
		foreach (var settings in characters)
		{
			// Plain equality on the flags enum, so a combined mask such as Detective | Witch
			// matches no entry.
			if (settings != null && settings.character == character)
			{
				return settings;
			}
		}
		return null;
	}

	public GameObject GetCharacterPrefabByType(CharacterType character)
	{
		var settings = GetCharacterSettings(character);
		return settings != null ? settings.prefab : null;
	}

	/// <summary>
	/// Creates the player character chosen in the profile (the test character in test scenes).
	/// </summary>
	public void InstantiatePlayer()
	{
		var character = PlayerProfileController.CurrentCharacter;
		// Built at the origin with no parent; if creation fails, instancePlayer keeps its old
		// value and OnPlayerInstalled is not raised.
		var player = CreatePlayer(character, Vector3.zero, null);
		if (player == null)
		{
			return;
		}

		instancePlayer = player;
		OnPlayerInstalled?.Invoke();
	}

	/// <summary>
	/// Replaces the current player character by another investigator at the same place.
	/// </summary>
	public void ChangePlayer(CharacterType character)
	{
		var oldPlayer = instancePlayer;
		// Asking for the character already in play does nothing.
		if (oldPlayer != null && oldPlayer.charType == character)
		{
			return;
		}

		// The prefab is checked before anything is torn down, so a missing prefab leaves the old
		// character untouched.
		if (GetCharacterPrefabByType(character) == null)
		{
			Debug.LogError("PlayerManager: no prefab for character " + character);
			return;
		}

		// Defaults used when there is no old character: origin, no parent, no room, facing
		// DownRight, no death handler.
		Vector3 position = Vector3.zero;
		Transform parent = null;
		Room room = null;
		Direction8 faceDirection = Direction8.DownRight;
		Action onDie = null;

		if (oldPlayer != null)
		{
			// Raised while the old character still exists, so listeners can unsubscribe from it.
			OnPlayerDisabled?.Invoke();

			// the leaving character keeps its health, energy and mind in the profile
			if (PlayerProfileController.Initialized)
			{
				// This runs before SetCurrentCharacter, while the profile still points at the
				// leaving character.
				PlayerProfileController.SetCurrentPlayerStatsToUserProfile();
				PlayerProfileController.SetCurrentUserResourcesToUserProfile();
			}

			position = oldPlayer.transform.position;
			parent = oldPlayer.transform.parent;
			room = oldPlayer.currentRoom;
			faceDirection = oldPlayer.FaceDirection;

			if (ZoneManager.Instance != null)
			{
				// The zone's death handler is moved: removed from the old character here and added
				// to the new one below.
				oldPlayer.OnDie -= ZoneManager.Instance.OnPlayerDeath;
				onDie = ZoneManager.Instance.OnPlayerDeath;
			}

			if (room != null)
			{
				room.RemovePlayer(oldPlayer);
			}

			// Destroy is deferred to the end of the frame, so deactivating first takes the old
			// character out of play at once.
			oldPlayer.gameObject.SetActive(false);
			var oldView = oldPlayer.GetComponent<PhotonView>();
			// Only a networked object this client owns, with a ViewID set, goes through
			// PhotonNetwork.Destroy; any other goes through a local Destroy.
			if (ZoneManager.IsMultiplayer && oldView != null && oldView.ViewID != 0 && oldView.IsMine)
			{
				PhotonNetwork.Destroy(oldPlayer.gameObject);
			}
			else
			{
				Destroy(oldPlayer.gameObject);
			}
		}

		SetCurrentCharacter(character);

		var newPlayer = CreatePlayer(character, position, parent);
		// Assigned even when creation fails, so instancePlayer can end up null, and then
		// OnPlayerChanged is not raised.
		instancePlayer = newPlayer;
		if (newPlayer == null)
		{
			return;
		}

		newPlayer.transform.position = position;
		if (onDie != null)
		{
			newPlayer.OnDie += onDie;
		}

		if (room != null)
		{
			room.AddPlayer(newPlayer);
			newPlayer.currentRoom = room;
			newPlayer.isPlaced = true;
		}

		if (PlayerProfileController.Initialized)
		{
			// Reads the stats from the profile entry of the new character, as set by
			// SetCurrentCharacter above.
			newPlayer.playerStatsManager.SetMainStatsValuesFromProfile();
		}
		newPlayer.FaceDirection = faceDirection;

		if (CameraManager.Instance != null)
		{
			// The camera jumps to the new character first, then goes back to following the player.
			CameraManager.Instance.HardFocusOnPoint(newPlayer.transform.position);
			CameraManager.Instance.FollowPlayer();
		}

		OnPlayerChanged?.Invoke();
	}

	private void SetCurrentCharacter(CharacterType character)
	{
		var zoneManager = ZoneManager.Instance;
		if (zoneManager != null &&
			(ZoneManager.sceneLoadMode == GameplaySceneLoadMode.Test ||
			 ZoneManager.sceneLoadMode == GameplaySceneLoadMode.TestMultiplayer ||
			 ZoneManager.sceneLoadMode == GameplaySceneLoadMode.TestRoom))
		{
			// The cast keeps the value because every CharacterTypeTest member equals its
			// CharacterType member.
			zoneManager.testCharacter = (CharacterTypeTest)character;
		}

		if (PlayerProfileController.Initialized)
		{
			PlayerProfileController.CurrentCharacter = character;
		}
	}

	private UnitPlayer CreatePlayer(CharacterType character, Vector3 position, Transform parent)
	{
		var prefab = GetCharacterPrefabByType(character);
		if (prefab == null)
		{
			Debug.LogError("PlayerManager: no prefab for character " + character);
			return null;
		}

		GameObject playerObject = null;
		if (ZoneManager.IsMultiplayer)
		{
			// PUN creates the networked object from the prefab's name; if this gives null, the
			// local Instantiate below is used.
			playerObject = PhotonNetwork.Instantiate(prefab.name, position, Quaternion.identity);
		}
		if (playerObject == null)
		{
			playerObject = Instantiate(prefab, position, Quaternion.identity);
		}

		if (parent != null)
		{
			// worldPositionStays is true, so the position passed to Instantiate survives the
			// reparenting.
			playerObject.transform.SetParent(parent, true);
		}
		// Drops the "(Clone)" suffix Unity adds to instantiated objects.
		playerObject.name = prefab.name;
		if (!playerObject.activeSelf)
		{
			playerObject.SetActive(true);
		}

		var player = playerObject.GetComponent<UnitPlayer>();
		if (player == null)
		{
			Debug.LogError("PlayerManager: prefab " + prefab.name + " has no UnitPlayer");
			// The object is destroyed but the null component is still returned, so callers see a
			// failure.
			Destroy(playerObject);
		}
		return player;
	}
}
