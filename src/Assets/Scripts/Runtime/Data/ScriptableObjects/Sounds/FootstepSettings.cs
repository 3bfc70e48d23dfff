/*
 * Asset made from the Audio menu that holds footstep containers for characters.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "FootstepSettings", menuName = "Audio/FootstepSettings")]
public class FootstepSettings : ScriptableObject
{
    public FloorStepsContainer[] characterFootsteps;
}
