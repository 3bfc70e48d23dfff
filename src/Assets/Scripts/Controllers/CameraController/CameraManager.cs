using System;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The gameplay camera. This object is the root container that moves over the zone (it follows the player or an
/// object, or jumps to a point, keeping the view inside the room); the Camera is on a child, which the shake moves
/// around the root. Runs the camera effects every frame: follow, offset, zoom, shake, glitch and madness aberrations
/// (the last two through the Glitch3 / VignetteAndChromaticAberration components on the camera, if it has them).
/// </summary>
public class CameraManager : MonoBehaviour
{
	public static CameraManager Instance { get; private set; }

	[SerializeField] private Camera cam;
	[Tooltip("Orthographic size of the camera out of zoom")]
	[SerializeField] private float baseSize = 5.4f;
	[Tooltip("Blur of the view behind the full-screen windows")]
	[SerializeField] private Behaviour blur;

	[Header("Смерть")]
	[SerializeField] private float deathZoom = 2f;
	[SerializeField] private float deathZoomTime = 1f;

	public float camFollowSpeed = 5f;

	/// <summary> Shift of the view from the player it follows (moved by SetOffset) </summary>
	[HideInInspector] public Vector3 cameraOffset;
	/// <summary> While set, the camera stays where it is </summary>
	[HideInInspector] public bool disableFollow;
	/// <summary> Depth (z) of the root container (a lift changes it with the player's) </summary>
	[HideInInspector] public float cameraHeight;

	private FollowToObjectEffect followEffect;
	private CameraOffsetEffect offsetEffect;
	private CameraZoomEffect zoomEffect;
	private ShakeEffect shakeEffect;
	private CameraGlitchEffect glitchEffect;
	private MadnessAbberationsEffect madnessEffect;

	public bool isNotFollowToPlayer => followEffect == null || followEffect.isNotFollowToPlayer;

	private void Awake()
	{
		Instance = this;
		Init();
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Back to the start of a zone: base size, no offset, no effect running, following the player (if there is one).
	/// </summary>
	public void Init()
	{
		// The shake moves the camera's own transform around the root, so the camera must sit on a
		// child. If it were on the root, the shake and the follow would move the same transform.
		if (cam == null || cam.transform == transform)
		{
			cam = FindChildCamera();
		}
		// Effects left from the previous zone are stopped before their references are replaced, so
		// nothing they started keeps running.
		shakeEffect?.Stop();
		glitchEffect?.Stop();
		madnessEffect?.Stop();

		// Every effect is rebuilt on each Init, so each zone starts with fresh follow, offset,
		// zoom and shake state.
		followEffect = new FollowToObjectEffect(transform);
		offsetEffect = new CameraOffsetEffect(this);
		offsetEffect.Reset();
		zoomEffect = new CameraZoomEffect(cam);
		shakeEffect = new ShakeEffect(cam.transform);
		shakeEffect.Stop();

		CameraFilterPack_FX_Glitch3 glitch = cam.GetComponent<CameraFilterPack_FX_Glitch3>();
		glitchEffect = glitch != null ? new CameraGlitchEffect(glitch) : null;
		VignetteAndChromaticAberration aberration = cam.GetComponent<VignetteAndChromaticAberration>();
		madnessEffect = aberration != null ? new MadnessAbberationsEffect(aberration) : null;
		madnessEffect?.Stop();

		disableFollow = false;
		SetBaseSize();
		FollowPlayer();
	}

	/// <summary>
	/// Runs after units have moved this frame. The follow places the root first; the shake then
	/// moves the child camera around that root.
	/// </summary>
	private void LateUpdate()
	{
		followEffect.Update();
		offsetEffect.Update();
		zoomEffect.Update();
		shakeEffect.Update();
		glitchEffect?.Update();
		madnessEffect?.Update();
	}

	public void SetRootContainerPosition(Vector3 position)
	{
		// Depth always comes from cameraHeight; the z of the given position is ignored.
		transform.position = new Vector3(position.x, position.y, cameraHeight);
	}

	/// <summary>
	/// Puts the view on the point at once (kept inside the room).
	/// </summary>
	public void HardFocusOnPoint(Vector3 point)
	{
		SetRootContainerPosition(GetFocusPosition(point, false));
	}

	public void FollowPlayer()
	{
		UnitPlayer player = PlayerManager.instancePlayer;
		if (player == null)
		{
			return;
		}
		// Passes a function rather than a point, so the focus is recomputed each time with the
		// current offset and orthographic size.
		followEffect.FollowToPlayer(player.transform, GetPlayerFocusPosition);
	}

	public void StopFollow()
	{
		followEffect.Stop();
	}

	public void SetBaseSize()
	{
		cam.orthographicSize = baseSize;
	}

	public void Shake(float force, float time)
	{
		shakeEffect.Shake(force, time);
	}

	public void PlayGlitch(float time)
	{
		glitchEffect?.Start(time);
	}

	/// <summary>
	/// Zooms on the dead player with a glitch, then calls back (SetBaseSize undoes the zoom).
	/// </summary>
	public void ShowDeathEffects(Action callback)
	{
		// A fresh zoom effect replaces the running one before the death zoom starts.
		zoomEffect = new CameraZoomEffect(cam);
		zoomEffect.ZoomIn(callback, deathZoom, deathZoomTime);
		PlayGlitch(deathZoomTime);
	}

	/// <summary>
	/// Moves the view from the player by offset, at speed units a second.
	/// </summary>
	public void SetOffset(Vector3 offset, float speed = 1)
	{
		offsetEffect.SetOffset(offset, speed);
	}

	/// <summary>
	/// Chromatic aberrations pulsing faster and stronger with the level of madness.
	/// </summary>
	public void PlayMadness(int level)
	{
		madnessEffect?.Start(level);
	}

	public void StopMadness()
	{
		madnessEffect?.Stop();
	}

	public void SetActiveBlur(bool active)
	{
		if (blur != null)
		{
			blur.enabled = active;
		}
	}

	public Vector3 MousePointToWorldPoint()
	{
		Vector3 point = cam.ScreenToWorldPoint(Input.mousePosition);
		// Depth is dropped so the result lies on the z = 0 plane.
		point.z = 0;
		return point;
	}

	private Vector3 GetPlayerFocusPosition(bool noAdjustmentForBackground)
	{
		UnitPlayer player = PlayerManager.instancePlayer;
		// With no player, the focus falls back to the root's own position, so the view stays where
		// it is.
		Vector3 point = player != null ? player.transform.position : transform.position;
		return GetFocusPosition(point + cameraOffset, noAdjustmentForBackground);
	}

	// the point on the pixel grid, moved so that the view stays inside the current room (centred on a smaller room)
	private Vector3 GetFocusPosition(Vector3 point, bool noAdjustmentForBackground)
	{
		// Snapped before fitting; snapped again after, because fitting can move the point off the
		// pixel grid.
		Vector2 focus = PixelHelper.SnapToPixel2D(point);
		ILocation location = ZoneManager.Instance != null ? ZoneManager.Instance.actualLocation : null;
		if (!noAdjustmentForBackground && location != null && location.AdjustCamera)
		{
			LocationBounds bounds = location.GetBoundsForCameraWC();
			// Orthographic size is half the view height. With size 5.4 and a 16:9 aspect, the half
			// width is 5.4 * 1.78 = 9.6.
			float halfHeight = cam.orthographicSize;
			float halfWidth = halfHeight * cam.aspect;
			focus.x = FitInto(focus.x, bounds.left, bounds.right, halfWidth);
			focus.y = FitInto(focus.y, bounds.bottom, bounds.top, halfHeight);
			focus = PixelHelper.SnapToPixel2D(focus);
		}
		return new Vector3(focus.x, focus.y, cameraHeight);
	}

	private static float FitInto(float value, float min, float max, float halfView)
	{
		// A room narrower than the view gets centred. For bounds 0..10 and halfView 5.4, 10 <=
		// 10.8, so the result is 5. For bounds 0..20 it is clamped into 5.4..14.6.
		if (max - min <= halfView * 2)
		{
			return (min + max) / 2;
		}
		return Mathf.Clamp(value, min + halfView, max - halfView);
	}

	// the camera on a child of the root container (the shake moves it there); one is made if there is none
	private Camera FindChildCamera()
	{
		foreach (Camera child in GetComponentsInChildren<Camera>(true))
		{
			// GetComponentsInChildren also returns a camera on the root itself, which is skipped
			// here.
			if (child.transform != transform)
			{
				return child;
			}
		}
		// The made camera is orthographic with baseSize, because zoom and room fitting work
		// through orthographicSize.
		GameObject go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		go.transform.SetParent(transform, false);
		Camera made = go.AddComponent<Camera>();
		made.orthographic = true;
		made.orthographicSize = baseSize;
		return made;
	}
}
