/*
 * The Place inspector button sets each direct child's z to y times tan(60°), about 1.732·y, so y =
 * 2 gives z ≈ 3.46.
 */
using UnityEngine;

public class Iso25dTest : MonoBehaviour
{
    [InspectorButton("Place")]
    public bool place;

    public void Place()
    {
        foreach (var o in transform)
        {
            var t = (Transform)o;
            var pos = t.position;
            pos.z = pos.y * Mathf.Tan(Mathf.PI / 3);
            t.position = pos;
        }
    }
}
