/*
 * Component that exposes an inspector button named for its private Place method.
 */
using UnityEngine;

public class EnemySetReflections : MonoBehaviour
{
    [InspectorButton("Place")]
    public bool place;

    private void Place()
    {
    }
}
