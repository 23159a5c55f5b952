using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

// What the tests' runs of the game share: their data folders, under the test build's own folder so
// that checkouts tested at once on one machine keep apart, and the start run until the front end
// takes taps. With the server stand-in up, the login and the sync after it take the server's real
// time, and the sync's popup would take the taps meant for the menus: so frames run on until the
// game is logged in, its sync over, no request on the wire and no popup's darkening up, for at
// most a minute of wall clock, which a cold first run on a slow, busy machine stays well within.
internal static class GameRun
{
    public static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "test-data");

    // The start from a data folder, with the game's server in that state.
    public static void Boot(string folder, string server = "up")
    {
        Program.Begin(folder, server);
        Program.RunFrames(150);
        Stopwatch clock = Stopwatch.StartNew();
        string pending;
        for (; (pending = Pending(server == "up")) != null && clock.Elapsed.TotalSeconds < 60; Thread.Sleep(10))
            Program.RunFrames(1);
        Assert.True(pending == null, "The front end takes no taps after a minute of boot: " + pending);
    }

    // A data folder of a class of tests, emptied.
    public static string NewFolder(string tests, string name)
    {
        string folder = Path.Combine(Data, tests, name);
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
        return folder;
    }

    // The game run that long through the start's frame loop.
    public static void Seconds(float seconds)
    {
        Program.RunFrames((int)Math.Ceiling(seconds / Program.FrameTime));
    }

    // What the front end still waits for before it takes taps, or null.
    private static string Pending(bool login)
    {
        if (login && !OnlineAccountMan.IsLoggedIn())
            return "the login";
        if (ServerMan.instance.IsSyncingServerData())
            return "the sync";
        if (BestHTTP.HTTPManager.NumActiveRequests > 0)
            return BestHTTP.HTTPManager.NumActiveRequests + " request(s) on the wire";
        UnityEngine.GameObject darken = Program.Darkening();
        return darken != null ? "the darkening of " + darken.transform.parent.name : null;
    }
}

// A test class whose tests point the game at a server of their own: the setting put back for the
// tests after each, at the start's stand-in as it is now. A test's own start may have replaced the
// stand-in that the setting named before, and off its fixed port when that was taken: the old
// address then leads to no server, or to another process's.
public abstract class OwnServerTests : IDisposable
{
    private readonly string m_Directory = Environment.GetEnvironmentVariable(Program.DirectorySetting);

    public void Dispose()
    {
        Environment.SetEnvironmentVariable(Program.DirectorySetting, Program.Server != null ? Program.Server.DirectoryUrl : m_Directory);
    }
}
