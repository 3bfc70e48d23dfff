using UnityEngine;

/// <summary>
/// The burning area a molotov leaves: its flames are laid along the direction of the throw (Direction), on the
/// isometric floor.
/// </summary>
public class FireAreaVFX : MonoBehaviour
{
    [SerializeField] private Transform flames;
    [SerializeField] private float floorTilt = 60f;

    private Vector3 direction;

    public Vector3 Direction
    {
        get { return direction; }
        set
        {
            direction = value;
            Transform target = flames != null ? flames : transform;
            target.rotation = Quaternion.Euler(floorTilt, 0, AngleHelper.Vector2EulerZIsometric(direction));
        }
    }
}
