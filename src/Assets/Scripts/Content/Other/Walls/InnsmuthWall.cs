/*
 * Follows the GraveyardWall pattern with one child named Floor: Start reads its SpriteRenderer,
 * and OnDestroy resets the static floorSpriteMaterial shared by all instances.
 */
using UnityEngine;

public class InnsmuthWall : MonoBehaviour
{
    private static FloorProperty floorSpriteMaterial;
    private void Start()
    {
        if (floorSpriteMaterial == null)
        {
            Room roomPart = GetComponentInParent<Room>();
        }

        SpriteRenderer floorRef = transform.Find("Floor").GetComponent<SpriteRenderer>();
    }

    private void OnDestroy()
    {
        floorSpriteMaterial = null;
    }
}
