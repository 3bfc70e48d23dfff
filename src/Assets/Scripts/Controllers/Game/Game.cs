/*
 * Holds the global game state and quits or saves the player profile.
 */
using UnityEngine;

public static class Game
{
	public static GameState state;
	
	/// <summary>
	/// True only in the None and FirstStartSkipIntro states.
	/// </summary>
	public static bool isNeedInitializeGame => state == GameState.None || state == GameState.FirstStartSkipIntro;

	public static void Exit()
	{
		Application.Quit();
	}

	public static void SaveGame()
	{
		// The language is copied into the profile first so the save below includes it.
		PlayerProfileController.SetLanguageToUserProfile(Localization.LocalizationManager.currentLanguage);
		
		SaveSystem.SavePlayerProfileData(PlayerProfileController.Profile);
		SaveSystem.SaveCurrentPlayerProfileHash(PlayerProfileController.Profile);
	}
}
