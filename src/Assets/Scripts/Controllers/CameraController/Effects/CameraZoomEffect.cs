/*
 * Zooms an orthographic camera in over a set time: ZoomIn records the current size and that size
 * divided by cofZoom, and each Update lerps between them until the time is used up, then invokes
 * the callback once.
 */
using System;
using UnityEngine;

public class CameraZoomEffect
{
	private Camera cam;
	private bool isZoom;
	private Action callback;
	private float baseZoom, targetZoom;
	private float timeWork;
	private float timeWorked;

	public CameraZoomEffect(Camera camera)
	{
		cam = camera;
	}

	public void ZoomIn(Action callback, float cofZoom = 2, float timeZoom = 1)
	{
		this.callback = callback;

		isZoom = true;
		baseZoom = cam.orthographicSize;
		// Example: size 6 with cofZoom 2 gives a target of 3.
		targetZoom = cam.orthographicSize / cofZoom;
		timeWork = timeZoom;
		timeWorked = 0;
	}

	public void Update()
	{
		PlayZoom();
	}

	private void PlayZoom()
	{
		if (!isZoom) return;

		// The check runs before the increment, so the callback fires on the frame after the time
		// is used up; the lerp below then stays at the target because Lerp clamps t to 1.
		if (timeWorked >= timeWork)
		{
			isZoom = false;
			cam.orthographicSize = targetZoom;
			callback?.Invoke();
		}

		timeWorked += Time.deltaTime;
		cam.orthographicSize = Mathf.Lerp(baseZoom, targetZoom, timeWorked / timeWork);
	}
}
