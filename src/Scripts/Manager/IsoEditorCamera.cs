/*
 * Moves the game object's orthographic camera to the centre of a room rect or to a point at z -10,
 * and sizes it from the screen height. The scene instance is found lazily on first access.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Common
{
	[ExecuteInEditMode]
	public class IsoEditorCamera : MonoBehaviour
	{
		static IsoEditorCamera instance;

		public static IsoEditorCamera Instance
		{
			get
			{
				if (instance == null)
				{
					instance = GameObjectHelper.FindAny<IsoEditorCamera>();
				}

				return instance;
			}
		}

		public void AdjustGameCamSizeAndPos(Rect roomRect, int enlargementCoef)
		{
			// For example, a screen height of 1080 with a coefficient of 2 gives a size of 1080 /
			// 400 = 2.7. A larger coefficient shows a smaller area.
			GetComponent<Camera>().orthographicSize = Screen.height / (200f * enlargementCoef);
			transform.position = new Vector3(roomRect.center.x, roomRect.center.y, -10);
		}

		public void PointGameCamToPos(Vector2 pos) => transform.position = new Vector3(pos.x, pos.y, -10);
	}
}
