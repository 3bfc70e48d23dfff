using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine and the game keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts as a new run of the start: a fresh engine (no objects, time 0), the scenes registered as the start
// registers them, and a game folder of its own. Lines go through the start's own Run (console commands, key, click, wait).
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath;

    protected GameTest()
    {
        EngineLoop.Reset();
        DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Application.dataPath = DataPath;
        Application.persistentDataPath = Path.Combine(DataPath, "Persistent");
        Program.RegisterScenes();
    }

    protected static void Frames(int count = 1)
    {
        for (int i = 0; i < count; i++) EngineLoop.Frame(1f / 60f);
    }

    protected static void Seconds(float seconds) => Program.Run(FormattableString.Invariant($"wait {seconds}"));

    protected static string Run(string line) => Program.Run(line);

    public void Dispose()
    {
        EngineLoop.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
