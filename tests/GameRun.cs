using System;
using System.IO;
using System.Threading;

// What the tests' runs of the game share: their data folders, under the test build's own folder so
// that checkouts tested at once on one machine keep apart, and the start run until the front end
// is up and idle. With the server stand-in up, the login and the sync after it take the server's
// real time, and the sync's popup would take the taps meant for the menus: so frames run on (for
// at most ten seconds of wall clock) until the game is logged in, its sync over and no request on
// the wire.
internal static class GameRun
{
    public static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "test-data");

    public static void Boot(string folder, string server = "up")
    {
        Program.Begin(folder, server);
        Program.RunFrames(150);
        for (int i = 0; i < 1000 && !Idle(server == "up"); i++)
        {
            Program.RunFrames(1);
            Thread.Sleep(10);
        }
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

    private static bool Idle(bool login)
    {
        return (!login || OnlineAccountMan.IsLoggedIn()) && !ServerMan.instance.IsSyncingServerData() &&
               BestHTTP.HTTPManager.NumActiveRequests == 0;
    }
}

// A test class whose tests point the game at a server of their own: the setting as it was before,
// put back for the tests after each.
public abstract class OwnServerTests : IDisposable
{
    private readonly string m_Directory = Environment.GetEnvironmentVariable(Program.DirectorySetting);

    public void Dispose()
    {
        Environment.SetEnvironmentVariable(Program.DirectorySetting, m_Directory);
    }
}
