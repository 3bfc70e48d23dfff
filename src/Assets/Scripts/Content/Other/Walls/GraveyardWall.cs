/*
 * On start, looks up the child transforms named Floor1 and Floor2 and reads their SpriteRenderer
 * components. The static floorSpriteMaterial field is shared by every instance and is reset to
 * null whenever any instance is destroyed.
 */
using UnityEngine;

public class GraveyardWall : MonoBehaviour
{
    private static FloorProperty floorSpriteMaterial;
    private void Start()
    {
        if (floorSpriteMaterial == null)
        {
            Room roomPart = GetComponentInParent<Room>();
        }

        SetSpriteMaterial(transform.Find("Floor1"));
        SetSpriteMaterial(transform.Find("Floor2"));
    }

    private void OnDestroy()
    {
        floorSpriteMaterial = null;
    }

    private void SetSpriteMaterial(Transform floor)
    {
        SpriteRenderer floorRef = floor.GetComponent<SpriteRenderer>();
    }
}
