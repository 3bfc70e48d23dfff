/// <summary>
/// Arguments of the multiplayer start screen (UIScreenName.MultiplayerStart): which connection error it reports.
/// </summary>
public class UIMultiplayerStartScreenArgs : UIScreenArgs
{
    /// <summary>
    /// Selects which connection error text the start screen shows.
    /// </summary>
    public enum ScreenMode
    {
        ShowConnectionError,
        ShowReconnectError
    }

    public ScreenMode gameStartMode;
}
