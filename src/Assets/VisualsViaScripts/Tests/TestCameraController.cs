/*
 * Test camera that follows TestCharController.Inst at its starting offset, with the player's y
 * stretched by yScale. It rebuilds the camera's worldToCameraMatrix with an extra axis scale every
 * LateUpdate, after the character has moved.
 */
using UnityEngine;

public class TestCameraController : MonoBehaviour
{
    public Camera cam;
    public float cameraAngle;

    private float yScale, zScale;
    private Matrix4x4 scaleMatrix;
    private Vector3 baseOffset;

    private void Start()
    {
        // For cameraAngle 30: yScale = 1/cos(-30°) ≈ 1.155 and zScale = 1/sin(-30°) = -2.
        yScale = 1f / Mathf.Cos(Mathf.PI / 180 * -cameraAngle);
        zScale = 1f / Mathf.Sin(Mathf.PI / 180 * -cameraAngle);
        scaleMatrix = Matrix4x4.Scale(new Vector3(1, yScale, zScale));

        // Depends on TestCharController.Awake having set Inst, which happens before any Start.
        baseOffset = transform.position - TestCharController.Inst.transform.position;
    }

    private void LateUpdate()
    {
        FollowPlayer();
        SetMatrix();
    }

    private void FollowPlayer()
    {
        var p = ScaleY(TestCharController.Inst.transform.position);
        // The z position is set to zero before the offset is added, so the depth of the camera
        // comes only from baseOffset.
        transform.position = new Vector3(p.x,  p.y, 0) + baseOffset;
    }

    private Vector2 ScaleY(Vector2 p)
    {
        return new Vector2(p.x, p.y * yScale);
    }

    private void SetMatrix()
    {
        var view = transform.worldToLocalMatrix;
        // Unity camera space looks down negative z, so row 2 of the transform's inverse is negated
        // before the scale matrix is applied.
        view.SetRow(2, -view.GetRow(2));
        cam.worldToCameraMatrix = view * scaleMatrix;
    }
}
