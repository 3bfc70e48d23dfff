// Stand-in for Camera Filter Pack's CameraFilterPack_FX_Glitch3 (global namespace): the camera effect's settings,
// held for the game to set; nothing is drawn.
using UnityEngine;

public class CameraFilterPack_FX_Glitch3 : MonoBehaviour
{
    [Range(0f, 1f)] public float _Glitch = 1f;
    [Range(0f, 1f)] public float _Noise = 1f;
}
