/*
 * UI screen names starting at Studios = 1, so Credits is 24 and zero names no member, plus a
 * serializable logo with its show time.
 */
using UnityEngine;

public enum UIScreenName
{
    Studios = 1,
    StartGame,
    MainMenu,
    CreateCharacter,
    GameOptions,
    Battle,
    Pause,
    Inventory,
    Die,
    Storage,
    Dialogues,
    Map,
    Shop,
    WinScreen,
    CraftScreen,
    WorldMap,
    Quests,
    Intelligence,
    MultiplayerFirstMenu,
    MultiplayerCreateGame,
    MultiplayerJoinGame,
    MultiplayerStart,
    MultiplayerWin,
    Credits
}

[System.Serializable]
public struct UILogo
{
    public GameObject logo;
    public float timeShow;
}
