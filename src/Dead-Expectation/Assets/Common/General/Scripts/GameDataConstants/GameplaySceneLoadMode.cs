using System;

[Serializable]
public enum GameState
{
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
    TestMultiplayer
}
