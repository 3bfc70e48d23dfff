/*
 * Asset holding the stats for each difficulty, selected by type through GetStatOfType.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Game/GameDifficultyDatabase", fileName = "GameDifficultyDatabase", order = 1)]
public class GameDifficultyDatabase : ScriptableObject
{
	public GameDifficultyStats easy;
	public GameDifficultyStats normal;
	public GameDifficultyStats hard;

	public GameDifficultyStats GetStatOfType(GameDifficultyType type)
	{
		switch (type)
		{
			case GameDifficultyType.Easy:
				return easy;
			case GameDifficultyType.Normal:
				return normal;
			case GameDifficultyType.Hard:
				return hard;
		}

		// Any value not matched above falls back to the hard stats.
		return hard;
	}
}
