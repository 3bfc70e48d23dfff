/*
 * Asset holding an array of minievent prefabs, creatable from the asset Create menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AchievementMinieventList", menuName = "Minievents/AchievementMinieventList")]
public class AchievementMinieventList : ScriptableObject
{
	public GameObject[] minievents;
}
