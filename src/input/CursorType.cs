using System;

/// <summary> Cursor a screen asks for (GlobalInputManager.SetActiveCursor) </summary>
[Serializable]
public enum CursorType
{
	None,
	UI,
	Aim
}
