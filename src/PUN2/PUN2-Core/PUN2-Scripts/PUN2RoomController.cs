using Photon.Pun;
using UnityEngine;
using ExitGames.Client.Photon;

/// <summary>
/// Room-related events that are unrelated to players or enemies
/// </summary>
public class PUN2RoomController : MonoBehaviour
{
    private void OnEnable()
    {
        // Removing the handler first keeps it registered only once, even if OnEnable runs again
        // without a matching OnDisable.
        ZoneManager.Instance.OnRoomComplete -= OnRoomComplete;
        ZoneManager.Instance.OnRoomComplete += OnRoomComplete;
    }

    private void OnDisable()
    {
        ZoneManager.Instance.OnRoomComplete -= OnRoomComplete;
    }

    /// <summary>
    /// Happens after finishing the Finish room
    /// </summary>
    private void OnRoomComplete()
    {
        UIScreenManager.Instance.Show(UIScreenName.MultiplayerWin, null);
        PUN2Controller.Instance.RaiseWinEvent();
    }
}
