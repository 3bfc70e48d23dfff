/*
 * Eases CameraManager.cameraOffset toward a target offset set by SetOffset, moving at most speed
 * units per second on each Update; Reset snaps both values to zero at once.
 */
using UnityEngine;

public class CameraOffsetEffect
{
	private CameraManager cameraManager;
	private Vector3 targetOffset;
	private float speed;

	public CameraOffsetEffect(CameraManager cameraManager)
	{
		this.cameraManager = cameraManager;
	}

	public void SetOffset(Vector3 offset, float speed = 1)
	{
		targetOffset = offset;
		this.speed = speed;
	}

	public void Update()
	{
		if (cameraManager.cameraOffset == targetOffset) return;

		// Example: an offset 2 units away at speed 1 is reached after about 2 seconds of Update
		// calls.
		cameraManager.cameraOffset = Vector3.MoveTowards(cameraManager.cameraOffset, targetOffset, speed * Time.deltaTime);
	}

	public void Reset()
	{
		targetOffset = Vector3.zero;
		cameraManager.cameraOffset = Vector3.zero;
	}
}
