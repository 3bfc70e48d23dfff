/*
 * Shakes the camera by giving its local position a random offset each frame for a set time, fading
 * out near the end and returning it to zero when done; it pauses while Time.timeScale is 0.
 */
using UnityEngine;

public class ShakeEffect
{
	private Transform cameraTransform;

	private bool isShake;
	private float timeWork;
	private float timeWorked;

	private float shakeMagnitude = 0.1f;

	public ShakeEffect(Transform cameraTransform)
	{
		this.cameraTransform = cameraTransform;
	}

	public void Shake(float force = 0.1f, float time = 0.2f)
	{
		isShake = true;
		timeWork = time;
		shakeMagnitude = force;
		timeWorked = 0;
	}

	public void Stop()
	{
		isShake = false;
		timeWorked = 0;
		// Resetting to zero assumes the camera's resting local position is the origin of its
		// parent.
		cameraTransform.localPosition = Vector3.zero;
	}

	public void Update()
	{
		if (Time.timeScale == 0f) return;

		PlayShake();
	}

	private void PlayShake()
	{
		if (!isShake) return;

		if (timeWorked >= timeWork)
		{
			Stop();
			return;
		}

		timeWorked += Time.deltaTime;

		float val = timeWorked / timeWork;
		// Full strength until 75% of the time has passed, then falls linearly to zero: at val
		// 0.875, 4*0.875-3 = 0.5 gives a power of 0.5.
		float power = 1 - Mathf.Clamp((4 * val - 3), 0, 1);
		float x = Random.value * 2.0f - 0.001f;
		float y = Random.value * 2.0f - 0.001f;
		x *= shakeMagnitude * power;
		y *= shakeMagnitude * power;

		cameraTransform.localPosition = new Vector2(x, y);
	}
}
