/*
 * Moves the camera root container each frame toward either the player or a target transform,
 * unless CameraManager.disableFollow is set. FollowToPlayer follows a position given by a
 * function; FollowToTarget follows a transform snapped to the pixel grid, optionally hiding the
 * gameplay UI. In limited mode following stops and the callback fires once the container reaches
 * the target; in player mode the callback fires once the camera is within 0.30 units. Step size
 * grows with distance and uses unscaled time, so the camera keeps moving while the game is paused.
 */
using System;
using UnityEngine;

public class FollowToObjectEffect
{
	public bool noAdjustmentForBackground;
	private float followSpeed;
	private Transform rootContainer;

	private bool isUnlimited;
	private Transform target;

	private Action callback;

	private bool isFollow;

	private Func<bool, Vector3> positionFunc;
	private bool isPlayerFollow;
	public bool isNotFollowToPlayer { get { return !isPlayerFollow; } }

	public float distTreshold = 3f; // после этого расстояния до игрока камера будет стремительно трансформироваться в сторону игрока

	public FollowToObjectEffect(Transform rootContainer)
	{
		this.rootContainer = rootContainer;
	}

	public void FollowToPlayer(Transform target, Func<bool, Vector3> currentPosFunc, Action callback = null)
	{
		this.target = target;
		isUnlimited = true;
		this.callback = callback;
		isFollow = true;
		positionFunc = currentPosFunc;
		isPlayerFollow = true;
		noAdjustmentForBackground = false;
		// Zero means the speed is taken from CameraManager.camFollowSpeed on each step.
		followSpeed = 0;
		GameplayUIView.SetActiveView(true);
	}

	public void FollowToTarget(Transform target, bool isUnlimited, Action callback, float speed, bool isHideUI = true)
	{
		// Any callback still pending from an earlier follow is invoked before it is replaced.
		this.callback?.Invoke();
		this.target = target;
		this.isUnlimited = isUnlimited;
		this.callback = callback;
		isFollow = true;
		positionFunc = null;
		isPlayerFollow = false;
		noAdjustmentForBackground = true;
		followSpeed = speed;
		// The UI is hidden by default while following a target, and shown again by FollowToPlayer.
		GameplayUIView.SetActiveView(!isHideUI);
	}

	public void Update()
	{
		if (!CameraManager.Instance.disableFollow) Follow();
	}

	public void Stop()
	{
		isFollow = false;
	}

	private void Follow()
	{
		if (!isFollow) return;

		if (!isUnlimited)
		{
			// FollowToTarget clears positionFunc, so a target follow always takes the snapped
			// transform position here.
			Vector3 target = Vector3.zero;
			if (positionFunc != null)
			{
				target = positionFunc.Invoke(true);
			}
			else
			{
				target = PixelHelper.SnapToPixel2D(this.target.position);
			}

			// Vector3 == is Unity's approximate comparison, so an arrival within a tiny tolerance
			// counts.
			if (rootContainer.position == target)
			{
				Stop();
				if (callback != null)
				{
					callback.Invoke();
					callback = null;
				}
			}
		}

		if (isPlayerFollow)
		{
			ToPlayer();
		}
		else
		{
			ToObject();
		}
	}

	private void ToPlayer()
	{
		CameraManager cameraManager = CameraManager.Instance;

		var targetPosition = positionFunc(noAdjustmentForBackground);
		var dist = Vector3.Distance(rootContainer.position, targetPosition);

		// The lower bound keeps a minimal step when the camera is almost on target, so it still
		// closes the last gap.
		dist = Mathf.Clamp(dist, PixelHelper.pixelSizeOfUnit / 2f, 3f);

		if (distTreshold < dist)
		{
			cameraManager.SetRootContainerPosition(positionFunc(noAdjustmentForBackground));
		}
		else
		{
			// Example: a clamped distance of 2 with speed 5 and an unscaled delta of 0.02 gives a
			// step of 0.2 units.
			var speed = followSpeed == 0
				? CameraManager.Instance.camFollowSpeed
				: followSpeed;

			cameraManager.SetRootContainerPosition(
				Vector3.MoveTowards(rootContainer.position, targetPosition, dist * Time.unscaledDeltaTime * speed)
			);

			if (dist < 0.30f)
			{
				if (callback != null)
				{
					callback.Invoke();
					callback = null;
				}
			}
		}
	}

	private void ToObject()
	{
		Vector3 targetPosition = PixelHelper.SnapToPixel2D(target.position);

		var dist = Vector3.Distance(rootContainer.position, targetPosition);
		// Example: a target 20 units away is clamped to 8, so with speed 2 and a delta of 0.02 the
		// step is 0.32 units.
		dist = Mathf.Clamp(dist, 0.5f, 8f);

		var speed = followSpeed == 0
			? CameraManager.Instance.camFollowSpeed
			: followSpeed;

		CameraManager.Instance.SetRootContainerPosition(
			Vector3.MoveTowards(rootContainer.position, targetPosition, dist * Time.unscaledDeltaTime * speed)
		);
	}
}
