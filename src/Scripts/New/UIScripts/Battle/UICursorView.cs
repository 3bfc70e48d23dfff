/*
 * Moves a cursor image to the mouse every frame and colours it by whether the aimed world point
 * lies within weaponDistance of the player. Instance holds the last awakened object and is cleared
 * only by that same object.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Aim cursor of the battle screen: follows the mouse and turns to another colour beyond the range of the weapon.
/// </summary>
public class UICursorView : MonoBehaviour
{
	public static UICursorView Instance { get; private set; }

	public GameObject view;
	public RectTransform cursor;
	public Image cursorImage;
	public Color inRangeColor = Color.white;
	public Color outOfRangeColor = new Color(1f, 1f, 1f, 0.5f);

	public float weaponDistance { get; private set; } = 3f;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void SetWeaponDistance(float distance)
	{
		weaponDistance = distance;
	}

	public void SetActive(bool isActive)
	{
		(view != null ? view : gameObject).SetActive(isActive);
	}

	void Update()
	{
		Vector3 mouse = Input.mousePosition;
		if (cursor != null)
		{
			cursor.position = new Vector3(mouse.x, mouse.y, cursor.position.z);
		}

		if (cursorImage == null)
		{
			return;
		}

		var player = PlayerManager.instancePlayer;
		var cam = Camera.main;
		if (player == null || cam == null)
		{
			return;
		}

		// The z passed is the depth from the camera: for a camera at z = -10 looking along the z
		// axis, a depth of 10 puts the point on the plane z = 0.
		Vector3 aimPoint = cam.ScreenToWorldPoint(new Vector3(mouse.x, mouse.y, -cam.transform.position.z));
		// Casting to Vector2 drops z, so range is measured in the x-y plane only.
		Vector2 toAim = (Vector2)(aimPoint - player.transform.position);
		// With the default range of 3, an aim point 2.5 units away gets inRangeColor and one 3.5
		// units away gets outOfRangeColor.
		cursorImage.color = toAim.magnitude <= weaponDistance ? inRangeColor : outOfRangeColor;
	}
}
