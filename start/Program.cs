// The start: does the engine's part for the game's scripts and no more. It supplies the scenes
// that the game loads (Scenes.cs), loads the first one, runs the frame loop and feeds it the
// scripted input given on the command line, e.g.
//   mono start/bin/Debug/net48/Start.exe seconds:3 back seconds:1 dump
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    public const float FrameTime = 1f / 30f;
    // The command line's frames keep to the wall clock unless --fast; the tests' frames don't.
    private static bool s_Paced;

    public static int Main(string[] args)
    {
        string data = Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine("run", "data");
        int first = 0;
        s_Paced = true;
        for (; first < args.Length && args[first].StartsWith("--"); first++)
        {
            if (args[first] == "--fast")
                s_Paced = false;
            else if (args[first] == "--data" && first + 1 < args.Length)
                data = args[++first];
            else
            {
                Console.Error.WriteLine("Usage: Start.exe [--fast] [--data DIR] [step...]");
                return 2;
            }
        }
        Begin(data);
        string[] steps = args.Length > first ? args : new[] { "seconds:10" };
        for (int i = first; i < steps.Length && !Application.m_Quit; i++)
        {
            if (!Step(steps[i]))
            {
                Console.Error.WriteLine("Unknown step: " + steps[i]);
                return 2;
            }
        }
        Console.WriteLine(Application.m_Quit ? "Start: the game quit" : "Start: the script is done");
        return 0;
    }

    // A new run: a clean engine, the data folder, the scenes, and the first scene loaded.
    public static void Begin(string dataPath)
    {
        PlayerLoop.Reset();
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = Path.GetFullPath(dataPath);
        Scenes.Register();
        Application.LoadLevel(0);
        RunFrames(1);
    }

    // One step of the script: seconds:N, frames:N, back, key:NAME, tap:OBJECT, level:SCENE,
    // drag:X1,Y1,X2,Y2, dump.
    public static bool Step(string step)
    {
        string[] parts = step.Split(new[] { ':' }, 2);
        string arg = parts.Length > 1 ? parts[1] : null;
        switch (parts[0])
        {
            case "seconds":
                RunFrames((int)Math.Ceiling(float.Parse(arg, CultureInfo.InvariantCulture) / FrameTime));
                return true;
            case "frames":
                RunFrames(int.Parse(arg, CultureInfo.InvariantCulture));
                return true;
            case "back":
                return PressKey("Escape");
            case "key":
                return PressKey(arg);
            case "tap":
                return Tap(arg);
            case "level":
                return PlayLevel(arg);
            case "drag":
                return Drag(arg);
            case "dump":
                foreach (GameObject go in PlayerLoop.SceneObjects())
                    if (go.transform.parent == null)
                        Dump(go.transform, "");
                return true;
        }
        return false;
    }

    public static void RunFrames(int count)
    {
        Stopwatch clock = Stopwatch.StartNew();
        for (int i = 0; i < count && !Application.m_Quit; i++)
        {
            PlayerLoop.RunFrame(FrameTime);
            int ahead = (int)((i + 1) * FrameTime * 1000f - clock.ElapsedMilliseconds);
            if (s_Paced && ahead > 0)
                Thread.Sleep(ahead);
        }
    }

    // A key held for one frame and released on the next.
    private static bool PressKey(string name)
    {
        KeyCode key;
        if (!Enum.TryParse(name, out key))
            return false;
        Input.Press(key);
        RunFrames(1);
        Input.Release(key);
        RunFrames(1);
        return true;
    }

    // A tap on a named active object, through the UI toolkit's camera as a finger's would go.
    private static bool Tap(string name)
    {
        GameObject target = GameObject.Find(name);
        if (target == null || !UICamera.Tap(target))
            Console.WriteLine("Start: nothing active named " + name + " can be touched");
        RunFrames(1);
        return true;
    }

    // Play on the level's info popup, which the map's node for the level opens: until that popup's
    // view is there, the game's own LevelInfoPopUp is given the level and pressed, without the
    // view, which its Start would fill. A level the map does not offer yet is not played.
    private static bool PlayLevel(string scene)
    {
        int level = 0;
        while (level < LevelMan.GetNumLevels() && LevelMan.GetLevelScene(level) != scene)
            level++;
        if (level == LevelMan.GetNumLevels())
            return false;
        if (PlayerProgressMan.Instance == null || !PlayerProgressMan.Instance.GetLevelData(level).IsLevelAvailabe())
            Console.WriteLine("Start: the map does not offer " + scene);
        else
        {
            GameObject popup = new GameObject("LevelInfoPopUp");
            LevelInfoPopUp play = popup.AddComponent<LevelInfoPopUp>();
            play.SetLevel(level, scene);
            play.OnPlayButton();
            popup.SetActive(false);
        }
        RunFrames(1);
        return true;
    }

    // A finger pressed at one point of the screen (in pixels from its bottom left), moved to the
    // other over a fifth of a second, and lifted.
    private static bool Drag(string points)
    {
        string[] p = points.Split(',');
        if (p.Length != 4)
            return false;
        Vector2 from = new Vector2(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture));
        Vector2 to = new Vector2(float.Parse(p[2], CultureInfo.InvariantCulture), float.Parse(p[3], CultureInfo.InvariantCulture));
        Input.BeginTouch(0, from);
        RunFrames(1);
        for (int i = 1; i <= 6; i++)
        {
            Input.MoveTouch(0, from + (to - from) * (i / 6f));
            RunFrames(1);
        }
        Input.EndTouch(0);
        RunFrames(1);
        return true;
    }

    private static void Dump(Transform t, string indent)
    {
        string components = "";
        foreach (Component c in t.GetComponents<Component>())
            if (!(c is Transform))
                components += " " + c.GetType().Name + (c is Behaviour && !((Behaviour)c).enabled ? "(off)" : "");
        Console.WriteLine(indent + t.name + (t.gameObject.activeSelf ? "" : " [inactive]") + ":" + components);
        foreach (Transform child in t)
            Dump(child, indent + "  ");
    }
}
