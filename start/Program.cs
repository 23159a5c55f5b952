// The start: does the engine's part for the game's scripts and no more. It supplies the scenes
// that the game loads (Scenes.cs), loads the first one, runs the frame loop and feeds it the
// scripted input given on the command line, e.g.
//   mono start/bin/Debug/net48/Start.exe seconds:3 back seconds:1 dump
// The game's server is a stand-in run here (stubs/GameServer), unless GAME_DIRECTORY_URL points
// the game at another.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    public const float FrameTime = 1f / 30f;
    public const string DirectorySetting = "GAME_DIRECTORY_URL";
    // The start's server stand-in keeps its address between runs, as the game's server does, so
    // that requests queued before a restart reach it (a free port when this one is taken).
    private const int ServerPort = 47017;
    // The command line's frames keep to the wall clock unless --fast; the tests' frames don't.
    private static bool s_Paced;

    /// <summary>
    /// The server stand-in that answers the game, or null when the setting points elsewhere.
    /// </summary>
    public static GameServer Server { get; private set; }

    public static int Main(string[] args)
    {
        string data = Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine("run", "data");
        int first = 0;
        s_Paced = true;
        string server = "up";
        for (; first < args.Length && args[first].StartsWith("--"); first++)
        {
            if (args[first] == "--fast")
                s_Paced = false;
            else if (args[first] == "--data" && first + 1 < args.Length)
                data = args[++first];
            else if (args[first] == "--server" && first + 1 < args.Length)
                server = args[++first];
            else if (args[first] == "--billing" && first + 1 < args.Length && IsStoreState(args[first + 1]))
                GoogleIAB.State = args[++first];
            else if (args[first] == "--facebook" && first + 1 < args.Length)
                SetFacebookAccount(args[++first]);
            else if (args[first] == "--play-games" && first + 1 < args.Length)
            {
                string[] account = IdAndName(args[++first]);
                Social.SetAccount(account[0], account[1]);
            }
            else if (args[first] == "--serve")
                return Serve();
            else
            {
                Console.Error.WriteLine("Usage: Start.exe [--fast] [--data DIR] [--server STATE] [--billing STATE] [--facebook ID:NAME[,ID:NAME...]] [--play-games ID:NAME] [step...]");
                Console.Error.WriteLine("       Start.exe --serve");
                return 2;
            }
        }
        if (!IsServerState(server))
        {
            Console.Error.WriteLine("Unknown server state: " + server);
            return 2;
        }
        Begin(data, server);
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

    // A new run: a clean engine, a new server stand-in in the given state (up, down, old-client
    // or hung), the data folder, the scenes, and the first scene loaded.
    public static void Begin(string dataPath, string server = "up")
    {
        StartServer();
        SetServer(server);
        PlayerLoop.Reset();
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = Path.GetFullPath(dataPath);
        Scenes.Register();
        Application.LoadLevel(0);
        RunFrames(1);
    }

    // No request leaves this machine: unless the setting is given (to another address than the
    // last stand-in's), a new server stand-in, knowing no player, starts on 127.0.0.1 in place of
    // the last, and the setting points the game's directory request at it.
    private static void StartServer()
    {
        string setting = Environment.GetEnvironmentVariable(DirectorySetting);
        if (setting != null && (Server == null || setting != Server.DirectoryUrl))
            return;
        if (Server != null)
            Server.Dispose();
        Server = new GameServer(ServerPort);
        Environment.SetEnvironmentVariable(DirectorySetting, Server.DirectoryUrl);
    }

    // Only the server stand-in, until the process is stopped: games started with the setting
    // printed here share it, as players on their own phones share the game's server.
    private static int Serve()
    {
        Server = new GameServer();
        Console.WriteLine(DirectorySetting + "=" + Server.DirectoryUrl);
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    // The Facebook account that the sign-in stand-in signs in, then its friends who play:
    // ID:NAME,ID:NAME...
    private static void SetFacebookAccount(string accounts)
    {
        Dictionary<string, string> friends = new Dictionary<string, string>();
        string[] each = accounts.Split(',');
        for (int i = 1; i < each.Length; i++)
            friends[IdAndName(each[i])[0]] = IdAndName(each[i])[1];
        FB.SetAccount(IdAndName(each[0])[0], IdAndName(each[0])[1], friends);
    }

    // An account given as ID:NAME (the name may be left out).
    private static string[] IdAndName(string account)
    {
        string[] parts = account.Split(new[] { ':' }, 2);
        return new[] { parts[0], parts.Length > 1 ? parts[1] : parts[0] };
    }

    // One step of the script: seconds:N, frames:N, back, key:NAME, tap:OBJECT, swipe:OBJECT:DX,DY,
    // drag:X1,Y1:X2,Y2, pause:N, server:STATE, billing:STATE, open:VIEW[:LEVEL], dump.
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
            case "swipe":
                return Swipe(arg);
            case "pause":
                Application.Pause(float.Parse(arg, CultureInfo.InvariantCulture));
                return true;
            case "server":
                return SetServer(arg);
            case "drag":
                return Drag(arg);
            case "open":
                return Open(arg);
            case "billing":
                if (!IsStoreState(arg))
                    return false;
                GoogleIAB.State = arg;
                return true;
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

    // The stand-in's state: up, down (answers 503 to all), old-client (turns the game away as out
    // of date) or hung (answers nothing).
    private static bool SetServer(string state)
    {
        if (Server == null)
        {
            Console.WriteLine("Start: no server stand-in here, " + DirectorySetting + " points elsewhere");
            return true;
        }
        if (!IsServerState(state))
            return false;
        Server.Down = state == "down";
        Server.ClientOutOfDate = state == "old-client";
        Server.Hung = state == "hung";
        return true;
    }

    private static bool IsServerState(string state)
    {
        return state == "up" || state == "down" || state == "old-client" || state == "hung";
    }

    // A view that nothing in the game opens (a status popup, a panel, the developer's level
    // picker), opened as the game opens its popups, above the menus. VIEW:LEVEL gives a panel
    // that level (SetLevel), and the hints' panel the level's scene from the level table too.
    private static bool Open(string arg)
    {
        string[] parts = (arg ?? "").Split(':');
        int level = -1, id;
        if (parts.Length > 2 || (parts.Length == 2 && !int.TryParse(parts[1], out level)))
            return false;
        if (!MenuScene.Exists())
            Console.WriteLine("Start: no menu scene to open " + parts[0] + " in");
        else if ((id = MenuScene.Instance.CreatePopup(parts[0])) < 0)
            return false;
        else if (parts.Length == 2)
        {
            GameObject view = MenuScene.Instance.GetPopupObject(id);
            if (view.GetComponent<BuyHintsPanel>() != null)
                view.GetComponent<BuyHintsPanel>().SetLevel(level, LevelMan.GetLevelScene(level));
            if (view.GetComponent<UnlockLevelPanel>() != null)
                view.GetComponent<UnlockLevelPanel>().SetLevel(level);
        }
        RunFrames(1);
        return true;
    }

    // The phone's store: up, none (no store on the phone) or down (can't be reached).
    private static bool IsStoreState(string state)
    {
        return state == "up" || state == "none" || state == "down";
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
        Touch(name, UICamera.Tap);
        RunFrames(1);
        return true;
    }

    // A finger put down at x1,y1 (screen pixels), moved evenly to x2,y2 over ten frames, and
    // lifted.
    private static bool Drag(string arg)
    {
        string[] n = (arg ?? "").Split(':', ',');
        float[] v = new float[4];
        for (int i = 0; i < 4; i++)
            if (n.Length != 4 || !float.TryParse(n[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v[i]))
                return false;
        Input.BeginTouch(0, new Vector2(v[0], v[1]));
        RunFrames(1);
        for (int i = 1; i <= 10; i++)
        {
            Input.MoveTouch(0, new Vector2(v[0] + (v[2] - v[0]) * i / 10f, v[1] + (v[3] - v[1]) * i / 10f));
            RunFrames(1);
        }
        Input.EndTouch(0);
        RunFrames(1);
        return true;
    }

    // A finger put on a named active object, moved DX,DY in the UI's units and lifted: it scrolls
    // the list the object is in.
    private static bool Swipe(string arg)
    {
        int colon = arg == null ? -1 : arg.LastIndexOf(':');
        string[] n = colon < 0 ? new string[0] : arg.Substring(colon + 1).Split(',');
        float dx, dy;
        if (n.Length != 2 || !float.TryParse(n[0], NumberStyles.Float, CultureInfo.InvariantCulture, out dx) ||
            !float.TryParse(n[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dy))
            return false;
        Touch(arg.Substring(0, colon), go => UICamera.Drag(go, new Vector2(dx, dy)));
        RunFrames(1);
        return true;
    }

    // Of the active objects so named (a list's items may share a name), the first that can be
    // touched: none behind the darkening of the popup in front, which takes the touches there.
    private static void Touch(string name, Func<GameObject, bool> touch)
    {
        GameObject first = GameObject.Find(name);
        GameObject darken = Darkening();
        bool behind = false;
        Func<GameObject, bool> reach = go =>
        {
            bool covered = darken != null && !Under(go.transform, darken.transform.parent);
            behind |= covered;
            return !covered && touch(go);
        };
        if (first != null && reach(first))
            return;
        if (first != null)
            foreach (GameObject go in PlayerLoop.SceneObjects())
                if (go != first && go.name == first.name && go.activeInHierarchy && reach(go))
                    return;
        Console.WriteLine(behind ? "Start: " + name + " is behind a popup's darkening, which takes the touch"
                                 : "Start: nothing active named " + name + " can be touched");
    }

    // The darkening of the popup in front (the last shown), while its collider takes touches.
    public static GameObject Darkening()
    {
        GameObject darken = null;
        foreach (GameObject go in PlayerLoop.SceneObjects())
            if (go.name.Replace("(Clone)", "") == "Darken" && go.activeInHierarchy && go.GetComponent<Collider>() != null &&
                go.GetComponent<Collider>().enabled)
                darken = go;
        return darken;
    }

    private static bool Under(Transform t, Transform parent)
    {
        for (; t != null; t = t.parent)
            if (t == parent)
                return true;
        return false;
    }

    private static void Dump(Transform t, string indent)
    {
        string components = "";
        foreach (Component c in t.GetComponents<Component>())
            if (!(c is Transform))
                components += " " + c.GetType().Name + (c is Behaviour && !((Behaviour)c).enabled ? "(off)" : "") +
                              (c is UILabel && ((UILabel)c).text != "" ? " \"" + ((UILabel)c).text + "\"" : "");
        Console.WriteLine(indent + t.name + (t.gameObject.activeSelf ? "" : " [inactive]") + ":" + components);
        foreach (Transform child in t)
            Dump(child, indent + "  ");
    }
}
