/*
 * Overall game start state, and the mode a gameplay scene loads in.
 */
using System;

[Serializable]
public enum GameState
{
    None,
    FirstStart,
    FirstStartSkipIntro,
    Play
}

[Serializable]
public enum GameplaySceneLoadMode
{
    Game,
    Multiplayer,
    TestRoom,
    Test,
    TestMultiplayer,
    ZoneEditor
}
