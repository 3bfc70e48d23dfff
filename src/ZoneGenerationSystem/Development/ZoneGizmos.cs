/*
 * Keeps a zone state, a selected room and isometric view settings for debug drawing, with a
 * 10-point copy of the skin's label style and a blue selection color.
 */
using UnityEngine;

namespace ZoneGeneration {

public class ZoneGizmos {

	public RoomDisposition selectedRoom;

	private ZoneGenerationState state     = null;
	private GUIStyle            labelStyle;

	public bool  isoMode = true;
	private float zRot   = 45f;
	private float xRot   = 60f;

	private Color selectionColor;

	#region INIT

	public ZoneGizmos ( ZoneGenerationState state ) {
		this.state = state;

		labelStyle          = new GUIStyle(GUI.skin.GetStyle("label"));
		labelStyle.fontSize = 10;

		selectionColor = ColorHelper.Blue;
	}

	#endregion INIT

	#region CONSOLE_OPERATIONS

	public void Draw () {
	}

	#endregion CONSOLE_OPERATIONS

}

} // namespace ZoneGeneration
