// The start: plays the Unity engine's part for the game's scripts, and no more. It points Application.dataPath at a
// folder of its own (the saves go there), registers the builders of the two scenes the game loads (scenes are not
// written: each builder instantiates the prefabs that hold the scene's objects), loads "MainMenu" and runs frames.
// Each typed line goes to the game's console (GConsole) and its answer is printed; besides:
//   key NAME     presses that key (UnityEngine.KeyCode name) for one frame
//   click NAME   clicks the active button of that name (or path), as a player would
//   wait SECONDS runs that many seconds of frames before the next line (for piped input)
//   quit         ends
// Tests run the same way: RegisterScenes, then Run(line).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public static class Program
{
    const float FrameTime = 1f / 60f;

    // the prefabs (src/Resources) that hold each scene's root objects
    static readonly string[] MainMenuScene = { "Scenes/MainMenu", "Scenes/MainMenuAura", "Scenes/MainMenuCamera", "Sounds/SoundManager", "Scenes/PUN2" };
    static readonly string[] GameplayScene = { "Scenes/PUN2", "Scenes/MainMenuAura", "Scenes/Gameplay", "Zones/ZoneGeneration", "Zones/ZoneManager", "Scenes/GameplayUI" };

    public static int Main(string[] args)
    {
        Application.dataPath = args.Length > 0 ? Path.GetFullPath(args[0]) : Path.Combine(Directory.GetCurrentDirectory(), "GameData");
        Application.persistentDataPath = Path.Combine(Application.dataPath, "Persistent");
        Directory.CreateDirectory(Application.dataPath);
        System.Console.WriteLine("Game data folder: " + Application.dataPath);

        RegisterScenes();
        SceneManager.LoadScene("MainMenu");

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = System.Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        long frames = 0;
        while (!EngineLoop.QuitRequested)
        {
            while (lines.TryTake(out var line))
            {
                if (line.Trim() == "quit") return 0;
                var answer = Run(line.Trim());
                if (answer != null) System.Console.WriteLine(answer);
                if (EngineLoop.QuitRequested) return 0;
            }
            if (lines.IsCompleted && lines.Count == 0 && System.Console.IsInputRedirected) return 0;
            EngineLoop.Frame(FrameTime);
            frames++;
            int ahead = (int)(frames * FrameTime * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) Thread.Sleep(ahead);
        }
        return 0;
    }

    // the engine loads the game's scripts and the project's physics settings, then knows the scenes of the build
    public static void RegisterScenes()
    {
        System.Reflection.Assembly.Load("Game");
        // layer collision matrix: a room's floor collider is for raycasts and the nav mesh, and for thrown (ballistic)
        // objects to land on; nothing else collides with it
        int floor = LayerMask.NameToLayer("FloorCollider"), ballistic = LayerMask.NameToLayer("BallisticBullets");
        for (int layer = 0; layer < 32; layer++) Physics.IgnoreLayerCollision(floor, layer, layer != ballistic);
        SceneManager.RegisterSceneBuilder("MainMenu", () => Build(MainMenuScene));
        SceneManager.RegisterSceneBuilder("Gameplay", () => Build(GameplayScene));
    }

    static void Build(string[] prefabs)
    {
        foreach (var path in prefabs)
        {
            var prefab = Resources.Load<GameObject>(path);
            if (prefab == null) { Debug.LogError("Scene prefab not found: " + path); continue; }
            Object.Instantiate(prefab).name = prefab.name;
        }
    }

    // runs one typed line; returns what to print (null for nothing)
    public static string Run(string line)
    {
        if (line.Length == 0) return null;
        int space = line.IndexOf(' ');
        string word = space < 0 ? line : line.Substring(0, space), arg = space < 0 ? "" : line.Substring(space + 1).Trim();
        switch (word)
        {
            case "wait":
                float seconds = float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var s) ? s : 1f;
                for (int i = 0; i < Mathf.CeilToInt(seconds / FrameTime) && !EngineLoop.QuitRequested; i++) EngineLoop.Frame(FrameTime);
                return null;
            case "key":
                if (!Enum.TryParse(arg, true, out KeyCode key)) return "No key " + arg;
                Input.SetKey(key, true);
                EngineLoop.Frame(FrameTime);
                Input.SetKey(key, false);
                return null;
            case "click":
                var button = FindButton(arg);
                if (button == null) return "No active button " + arg;
                ExecuteEvents.Execute(button, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                return null;
        }
        return GConsole.Eval(line);
    }

    static GameObject FindButton(string name)
    {
        foreach (var b in Object.FindObjectsOfType<Selectable>())
        {
            var go = b.gameObject;
            if (!go.activeInHierarchy) continue;
            if (go.name == name || PathOf(go.transform).EndsWith("/" + name)) return go;
        }
        return null;
    }

    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
}
