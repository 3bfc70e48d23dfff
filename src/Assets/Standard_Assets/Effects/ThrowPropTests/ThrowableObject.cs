/*
 * Launches a Rigidbody object in a lob and freezes it where it first touches the floor. Throw
 * turns on physics, moves the object to the BallisticBullets layer and applies an impulse scaled
 * by distanceToForceFactor. Once thrown, OnTriggerEnter restores the saved layer, makes the body
 * kinematic and snaps it to the floor.
 */
using Core;
using UnityEngine;

public class ThrowableObject : MonoBehaviour, IThrowable
{
    public AnimationCurve distanceToForceFactor;
    public Rigidbody body;

    private const float angle = 22;
    private bool thrown;
    private int layer;


    public void Throw(Vector3 throwDir, float throwRange)
    {
        thrown = true;

        body.velocity = Vector3.zero;
        body.isKinematic = false;
        body.useGravity = true;

        layer = gameObject.layer;
        gameObject.layer = LayerMask.NameToLayer("BallisticBullets");

        var v = throwDir;
        // Tilts throwDir against gravity by tan(22°) ≈ 0.404: a horizontal (1,0,0) with gravity
        // straight down becomes (1,0.404,0), normalized to about (0.927,0.375,0), a 22° elevation.
        var newDir = (v + -Physics.gravity.normalized * Mathf.Tan(Mathf.Deg2Rad * angle)).normalized;
        // Moves the body half a unit along the launch direction before the impulse.
        transform.position += newDir * 0.5f;

        var multipler = distanceToForceFactor.Evaluate(throwRange);
        body.AddForce(newDir * throwRange * multipler, ForceMode.Impulse);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!thrown)
            return;
        if (other.gameObject.layer == LayerMask.NameToLayer("FloorCollider"))
        {
            body.useGravity = false;
            body.isKinematic = true;
            gameObject.layer = layer;
            transform.position = AngleHelper.OnFloor(transform.position);
        }
    }
}
