/*
 * Stores each kind of save data as a text file under Application.dataPath, in a save folder the
 * constructor chooses: Save for single player and Save/Multiplayer for multiplayer. A profile's
 * file is named by a hash of the profile name plus _PlayerProfile.conf, and LastProfile.conf holds
 * that hash for the current profile. SaveCurrentPlayerProfileHash must therefore get the same name
 * as SavePlayerProfileTextData for the current profile to load. Every load and save first makes
 * sure the folder and file exist, so reading a missing file creates it empty. Failures are logged
 * and give an empty string on load or no write on save.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class GenericFileSaveSystem : ISaveSystem
{
	/// <summary>
	/// Paths are built by plain concatenation onto Application.dataPath, which is why these start
	/// with a slash, e.g. dataPath + "/Save" + "/" + "GlobalSettings.conf".
	/// </summary>
	private const string PATH_SAVE_FOLDER = "/Save";
	private const string PATH_SAVE_FOLDER_MULTIPLAYER = "/Save/Multiplayer";
	private const string PLAYER_PROFILE_FILE_NAME = "PlayerProfile.conf";
	private const string GLOBAL_SETTING_FILE_NAME = "GlobalSettings.conf";
	private const string ACHIEVEMENTS_FILE_NAME = "Achievements.conf";
	private const string GAME_ACHIEVEMENTS_FILE_NAME = "GameAchievements.conf";
	private const string CURRENT_PROFILE_HASH_FILE_NAME = "LastProfile.conf";
	/// <summary>
	/// The leading slash lets LoadDataFromFile, with root set, join this name straight onto
	/// Application.dataPath.
	/// </summary>
	private const string PROFILE_OVERRIDE_FILE_NAME = "/SaveOverride.conf";

	private string saveFolder;

	public GenericFileSaveSystem()
	{
		saveFolder = PATH_SAVE_FOLDER;
	}

	/// <summary>
	/// Any InitMode value other than the two named ones throws.
	/// </summary>
	public GenericFileSaveSystem(InitMode initMode)
	{
		if (initMode == InitMode.SinglePlayer)
		{
			saveFolder = PATH_SAVE_FOLDER;
		}
		else if (initMode == InitMode.Multiplayer)
		{
			saveFolder = PATH_SAVE_FOLDER_MULTIPLAYER;
		}
		else
		{
			throw new Exception("Unknown init mode");
		}
	}

	public string LoadGlobalSettingsTextData()
	{
		return LoadDataFromFile(GLOBAL_SETTING_FILE_NAME);
	}

	public string LoadAchievementsTextData()
	{
		return LoadDataFromFile(ACHIEVEMENTS_FILE_NAME);
	}

	public string LoadPlayerProfileTextData(string profileName)
	{
		return LoadDataFromFile(GetPlayerProfileTextDataFileName(profileName));
	}

	/// <summary>
	/// Reads the stored hash first, then loads the profile file named from that hash without
	/// hashing it again.
	/// </summary>
	public string LoadPlayerCurrentProfileTextData()
	{
		string currentProfileHash = LoadDataFromFile(CURRENT_PROFILE_HASH_FILE_NAME);

		return LoadDataFromFile(GetPlayerCurrentProfileTextDataFileName(currentProfileHash));
	}

	public string LoadOverridePlayerProfileTextData()
	{
		return LoadDataFromFile(PROFILE_OVERRIDE_FILE_NAME, true);
	}

	public string LoadGameAchievementsData()
	{
		return LoadDataFromFile(GAME_ACHIEVEMENTS_FILE_NAME);
	}

	public void SaveGlobalSettingsTextData(string data)
	{
		SaveDataToFile(GLOBAL_SETTING_FILE_NAME, data);
	}

	public void SaveAchievementsTextData(string data)
	{
		Debug.Log("Saving achievements: " + data.Length + " bytes");
		SaveDataToFile(ACHIEVEMENTS_FILE_NAME, data);
	}

	public void SavePlayerProfileTextData(string profileName, string data)
	{
		SaveDataToFile(GetPlayerProfileTextDataFileName(profileName), data);
	}

	public void SaveGameAchievementsData(string data)
	{
		SaveDataToFile(GAME_ACHIEVEMENTS_FILE_NAME, data);
	}

	public void SaveCurrentPlayerProfileHash(string profileName)
	{
		SaveDataToFile(CURRENT_PROFILE_HASH_FILE_NAME, GetPlayerProfileNameHash(profileName));
	}

	bool IsSaveFolderExists()
	{
		return Directory.Exists(Application.dataPath + saveFolder);
	}

	/// <summary>
	/// Returns true only if the folder exists after the attempt. CreateDirectory also makes any
	/// missing parent folders.
	/// </summary>
	bool CheckAndCreateSaveFolder()
	{
		if (IsSaveFolderExists())
		{
			return true;
		}
		else
		{
			try
			{
				Directory.CreateDirectory(Application.dataPath + saveFolder);
			}
			catch (Exception e)
			{
				Debug.LogException(e);

				return false;
			}

			return IsSaveFolderExists();
		}
	}

	string GetPlayerProfileTextDataFileName(string profileName)
	{
		return GetPlayerProfileNameHash(profileName) + "_" + PLAYER_PROFILE_FILE_NAME;
	}

	string GetPlayerProfileNameHash(string profileName)
	{
		return StringHelper.GetHashString(profileName);
	}

	string GetPlayerCurrentProfileTextDataFileName(string currentProfileHash)
	{
		return currentProfileHash + "_" + PLAYER_PROFILE_FILE_NAME;
	}

	bool IsFileExists(string fileName)
	{
		return File.Exists(Application.dataPath + saveFolder + "/" + fileName);
	}

	bool CheckAndCreateFile(string fileName)
	{
		if (!CheckAndCreateSaveFolder())
		{
			return false;
		}

		if (IsFileExists(fileName))
		{
			return true;
		}
		else
		{
			try
			{
				// Close releases the handle that File.Create opens, so the reader or writer that
				// follows can open the file.
				File.Create(Application.dataPath + saveFolder + "/" + fileName).Close();
			}
			catch (Exception e)
			{
				Debug.LogException(e);

				return false;
			}

			return IsFileExists(fileName);
		}
	}

	/// <summary>
	/// With root set, the name is read directly under Application.dataPath instead of the save
	/// folder. Blank names and any failure give string.Empty, which SaveSystem treats as no data.
	/// </summary>
	string LoadDataFromFile(string fileName, bool root = false)
	{
		if (string.IsNullOrWhiteSpace(fileName))
		{
			return string.Empty;
		}

		if (!CheckAndCreateFile(fileName))
		{
			return string.Empty;
		}

		try
		{
			string folder = root ? string.Empty : saveFolder + "/";
			// Reads with Encoding.Default, the same encoding SaveDataToFile writes with.
			var streamReader = new StreamReader(Application.dataPath + folder + fileName, Encoding.Default);
			string data = streamReader.ReadToEnd();

			streamReader.Close();

			return data;
		}
		catch (Exception e)
		{
			Debug.LogException(e);

			return string.Empty;
		}
	}

	void SaveDataToFile(string fileName, string data)
	{
		if (!CheckAndCreateFile(fileName))
		{
			return;
		}

		try
		{
			// The false argument overwrites the file instead of appending to it.
			StreamWriter streamWriter = new StreamWriter(Application.dataPath + saveFolder + "/" + fileName, false, Encoding.Default);

			streamWriter.Write(data);
			streamWriter.Close();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	public enum InitMode
	{
		SinglePlayer,
        Multiplayer
    }
}
