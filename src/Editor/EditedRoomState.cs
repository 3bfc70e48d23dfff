/// <summary> What the room editor shows of the edited room </summary>
public enum EditedRoomState
{
    /// <summary>
    /// Hidden is listed first, so it is the enum's default value.
    /// </summary>
    Hidden,
    Preview
}
