// The start: plays the Unity engine's part for the game's scripts, and no more. It points Application.dataPath at a
// folder of its own (the saves go there), registers the builders of the two scenes the game loads (scenes are not
// written: each builder instantiates the prefabs that hold the scene's objects), loads "MainMenu" and runs frames.
// Each typed line goes to the game's console (GConsole) and its answer is printed; besides:
//   key NAME     presses that key (UnityEngine.KeyCode name) for one frame
//   down NAME    holds that key down through the following lines until `up NAME` releases it
//   mouse X Y    moves the mouse to that screen point (pixels from the bottom left)
//   type TEXT    types those characters in one frame (Input.inputString; the focused input field takes them)
//   pad CONTROL  presses that control (InControl.InputControlType name) of a gamepad for one frame; the gamepad is
//                plugged in on first use
//   click NAME [N] clicks the active button of that name (or path), or the N-th of them, as a mouse does: pointer
//                down, up, click
//   look         prints what a player would see and hear now, one line each: the screens shown (panels of a root
//                canvas), the visible texts, the images filled below full (fill amount) with their paths, the
//                selected button (where on the screen), the camera's position and size, the objects in its view
//                (renderers and units: where, a unit's health), the clips playing, the gamepad's rumble, the Aura
//                devices' colours
//   wait SECONDS runs that many seconds of frames (in real time) before the next line (for piped input)
//   quit         ends
// Tests run the same way: RegisterScenes, then Run(line).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using InControl;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public static class Program
{
    const float FrameTime = 1f / 60f;

    static InputDevice pad;

    // the start runs frames in real time, as the engine does (threads, such as the zone planners, keep pace with the
    // frames); tests run them back to back
    static bool realTime;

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
        realTime = true;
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
            KeepPace(clock, ++frames);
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

    // waits until that many frames' real time has passed on the clock
    static void KeepPace(Stopwatch clock, long frames)
    {
        int ahead = (int)(frames * FrameTime * 1000 - clock.ElapsedMilliseconds);
        if (ahead > 0) Thread.Sleep(ahead);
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
                var clock = Stopwatch.StartNew();
                for (int i = 0; i < Mathf.CeilToInt(seconds / FrameTime) && !EngineLoop.QuitRequested; i++)
                {
                    EngineLoop.Frame(FrameTime);
                    if (realTime) KeepPace(clock, i + 1);
                }
                return null;
            case "key":
                if (!Enum.TryParse(arg, true, out KeyCode key)) return "No key " + arg;
                Input.SetKey(key, true);
                EngineLoop.Frame(FrameTime);
                Input.SetKey(key, false);
                return null;
            case "down":
            case "up":
                if (!Enum.TryParse(arg, true, out KeyCode held)) return "No key " + arg;
                Input.SetKey(held, word == "down");
                return null;
            case "mouse":
                var xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
                    || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y)) return "mouse X Y";
                Input.SetMousePosition(new Vector3(x, y));
                return null;
            case "type":
                Input.SetInputString(arg);
                EngineLoop.Frame(FrameTime);
                return null;
            case "pad":
                if (!Enum.TryParse(arg, true, out InputControlType control)) return "No control " + arg;
                if (pad == null || !pad.IsAttached) pad = InputManager.SimulateGamepad();
                pad.Press(control);
                EngineLoop.Frame(FrameTime);
                pad.Release(control);
                EngineLoop.Frame(FrameTime);
                return null;
            case "click":
                int last = arg.LastIndexOf(' ');
                var button = FindButton(arg, 1) ?? (last > 0 && int.TryParse(arg.Substring(last + 1), out int n) ? FindButton(arg.Substring(0, last), n) : null);
                if (button == null) return "No active button " + arg;
                var pointer = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
                ExecuteEvents.Execute(button, pointer, ExecuteEvents.pointerDownHandler);
                ExecuteEvents.Execute(button, pointer, ExecuteEvents.pointerUpHandler);
                ExecuteEvents.Execute(button, pointer, ExecuteEvents.pointerClickHandler);
                return null;
            case "look":
                return Look();
        }
        return GConsole.Eval(line);
    }

    // the n-th active button of that name or path (in the order of the hierarchy)
    static GameObject FindButton(string name, int n)
    {
        foreach (var b in Object.FindObjectsOfType<Selectable>())
        {
            var go = b.gameObject;
            if (!go.activeInHierarchy) continue;
            if ((go.name == name || PathOf(go.transform).EndsWith("/" + name)) && --n == 0) return go;
        }
        return null;
    }

    // what the screen, the speakers, the gamepad and the Aura lights give out now
    static string Look()
    {
        var lines = new List<string>();
        foreach (var canvas in Object.FindObjectsOfType<Canvas>())
        {
            if (canvas.transform.parent != null && canvas.transform.parent.GetComponentInParent<Canvas>() != null) continue;
            foreach (Transform panel in canvas.transform)
                if (Visible(panel.gameObject) && (!panel.TryGetComponent<Graphic>(out var back) || back.color.a > 0f)) lines.Add("screen " + PathOf(panel));
        }
        foreach (var text in Object.FindObjectsOfType<Graphic>())
        {
            var words = text is TMP_Text tmp ? tmp.text : (text as Text)?.text; // TextMeshPro's or the legacy UI's
            if (text.enabled && text.color.a > 0f && Visible(text.gameObject) && !string.IsNullOrEmpty(words)) lines.Add("text " + PathOf(text.transform) + ": " + words);
        }
        foreach (var image in Object.FindObjectsOfType<Image>())
            if (image.enabled && image.color.a > 0f && Visible(image.gameObject) && image.fillAmount < 1f) lines.Add("fill " + PathOf(image.transform) + ": " + Number(image.fillAmount));
        var selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null; // highlighted
        if (selected != null && Visible(selected)) lines.Add("selected " + PathOf(selected.transform) + ": at " + XY(selected.transform.position.x, selected.transform.position.y));
        var camera = Camera.main;
        if (camera != null)
        {
            lines.Add("camera " + PathOf(camera.transform) + ": at " + XY(camera.transform.position.x, camera.transform.position.y)
                + " " + Number(camera.transform.position.z) + (camera.orthographic ? ", size " + Number(camera.orthographicSize) : ", field of view " + Number(camera.fieldOfView)));
            lines.AddRange(InView(camera));
        }
        foreach (var source in Object.FindObjectsOfType<AudioSource>())
            if (source.isPlaying && source.clip != null)
                lines.Add("sound " + PathOf(source.transform) + ": " + source.clip.name + (source.loop ? " (loop)" : "") + ", volume " + Number(source.mute ? 0f : source.volume));
        foreach (var device in InputManager.Devices)
            lines.Add("rumble " + device.Name + ": " + Number(device.LeftMotor) + " " + Number(device.RightMotor));
        var aura = AsusAuraEffects.AsusAuraController.auraService;
        if (aura != null)
            foreach (var device in aura.Devices)
                lines.Add("aura " + device.Type + ": " + string.Join(" ", device.Lights.GroupBy(c => c).Select(g => g.Key.ToString("X6") + " x" + g.Count())));
        return string.Join(Environment.NewLine, lines);
    }

    // one line for each object the camera shows (a renderer's or a unit's, the topmost of those above it): where it
    // stands in the world and on the screen and, for a unit, its health; objects of one path (the tiles of a floor, say)
    // and of one health in one line: how many, and the corners of the area they span
    static IEnumerable<string> InView(Camera camera)
    {
        var shown = new SortedDictionary<string, (string path, string health, HashSet<Transform> at)>(StringComparer.Ordinal);
        foreach (var component in Object.FindObjectsOfType<Component>())
        {
            if (!(component is Renderer renderer && renderer.enabled || component is Unit) || !component.gameObject.activeInHierarchy) continue;
            var top = component.transform;
            for (var t = top.parent; t != null; t = t.parent)
                if (t.TryGetComponent<Renderer>(out _) || t.TryGetComponent<Unit>(out _)) top = t;
            var at = camera.WorldToViewportPoint(top.position);
            if (at.x < 0f || at.x > 1f || at.y < 0f || at.y > 1f) continue;
            var stat = top.TryGetComponent<Unit>(out var unit) ? unit.GetEffectManager()?.unitStatsManager?.health : null;
            var (path, health) = (PathOf(top), stat != null ? ", health " + Number(stat.Value) : "");
            if (!shown.TryGetValue(path + health, out var seen)) shown[path + health] = seen = (path, health, new HashSet<Transform>());
            seen.at.Add(top);
        }
        foreach (var (path, health, objects) in shown.Values)
        {
            var at = objects.Select(t => t.position).ToList();
            var screen = camera.WorldToScreenPoint(at[0]);
            yield return "world " + path + ": " + (at.Count == 1 ? "at " + XY(at[0].x, at[0].y) + ", screen " + XY(Mathf.Round(screen.x), Mathf.Round(screen.y))
                : at.Count + " from " + XY(at.Min(p => p.x), at.Min(p => p.y)) + " to " + XY(at.Max(p => p.x), at.Max(p => p.y))) + health;
        }
    }

    // an active object that no disabled canvas or transparent canvas group above it hides
    static bool Visible(GameObject go)
    {
        if (!go.activeInHierarchy) return false;
        for (var t = go.transform; t != null; t = t.parent)
        {
            if (t.TryGetComponent<Canvas>(out var canvas) && !canvas.enabled) return false;
            foreach (var group in t.GetComponents<CanvasGroup>())
                if (group.enabled && group.alpha <= 0f) return false;
        }
        return true;
    }

    static string Number(float value) => ((float)Math.Round(value, 2) + 0f).ToString("0.##", CultureInfo.InvariantCulture);

    static string XY(float x, float y) => Number(x) + " " + Number(y);

    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
}
