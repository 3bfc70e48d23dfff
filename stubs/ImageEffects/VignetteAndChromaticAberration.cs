// Stand-in for Unity Standard Assets' VignetteAndChromaticAberration (UnityStandardAssets.ImageEffects): the camera
// effect's settings, held for the game to set; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : MonoBehaviour
    {
        public float chromaticAberration = 0.2f;
    }
}
