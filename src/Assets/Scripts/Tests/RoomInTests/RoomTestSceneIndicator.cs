/*
 * Exposes the most recently awakened instance through a static Instance property, which stays null
 * until an Awake runs.
 */
using UnityEngine;

public class RoomTestSceneIndicator : MonoBehaviour
{
	private static RoomTestSceneIndicator instance;

	public static RoomTestSceneIndicator Instance => instance;

	private void Awake()
	{
		instance = this;
	}
}
