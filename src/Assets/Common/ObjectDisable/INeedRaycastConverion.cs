/*
 * Supplies the Camera and GraphicRaycaster needed for raycast conversion.
 */
using UnityEngine;
using UnityEngine.UI;

public interface INeedRaycastConvertion
{
    Camera GetCamera();
    GraphicRaycaster GetRaycaster();
}
