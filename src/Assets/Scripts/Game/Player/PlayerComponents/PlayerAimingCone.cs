/*
 * Draws a radial aiming wedge. The fill covers dispAngle out of 360, so 90 gives 0.25. The wedge
 * is turned to the isometric attack angle plus half the spread and tilted 60 degrees on X.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerAimingCone : MonoBehaviour {
    public Image fill;


    public void UpdateCone(float dispAngle, Vector3 attack) {
        fill.fillAmount = dispAngle / 360;
        transform.eulerAngles = new Vector3(60f, 0, AngleHelper.Vector2EulerZIsometric(attack) + dispAngle / 2);
    }


    public bool Active {
        get => gameObject.activeSelf;
        set => gameObject.SetActive(value);
    }
}
