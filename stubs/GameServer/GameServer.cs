// Stands in for the game's own server, which is not rebuilt here: an HTTP server on 127.0.0.1, on
// the port asked for or a free one, that answers what the game sends - the directory request
// (where the game's and the analytics' services are: both here), the /mobile/... requests of
// ServerMan and the analytics posts of T17AnalyticsMan - from state it keeps in memory for each
// player (Player.cs) and the config it serves (ServerConfig.cs). Each request and its answer is logged as "GameServer: ...".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using LitJson;

public sealed class GameServer : IDisposable
{
    // The analytics signing key that the game's Encryption signs with.
    private const string SigningKey = "stand-in-game-server-signing-key";
    private const int LoggedLength = 400;

    private HttpListener m_Listener;
    private readonly object m_Lock = new object();
    private readonly Dictionary<string, Player> m_Players = new Dictionary<string, Player>();

    /// <summary>
    /// While true every request is answered 503, as a server that is down for maintenance.
    /// </summary>
    public bool Down { get; set; }

    /// <summary>
    /// While true the game's requests are turned away as coming from a client too old to serve.
    /// </summary>
    public bool ClientOutOfDate { get; set; }

    /// <summary>
    /// While true requests are taken and never answered, as a server that has stopped responding.
    /// </summary>
    public bool Hung { get; set; }

    public string Address { get; private set; }

    /// <summary>
    /// The address to ask the directory at, which the game's GAME_DIRECTORY_URL setting takes.
    /// </summary>
    public string DirectoryUrl
    {
        get { return Address + "/directory"; }
    }

    public GameServer() : this(0)
    {
    }

    /// <summary>
    /// A stand-in on the given port, or on a free one when the port is 0 or taken.
    /// </summary>
    public GameServer(int port)
    {
        if (port == 0 || !Listen(port))
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Listen(port);
        }
        m_Listener.BeginGetContext(OnRequest, null);
        Console.WriteLine("GameServer: listening at " + Address);
    }

    private bool Listen(int port)
    {
        Address = "http://127.0.0.1:" + port;
        m_Listener = new HttpListener();
        m_Listener.Prefixes.Add(Address + "/");
        try
        {
            m_Listener.Start();
            return true;
        }
        catch (Exception)
        {
            m_Listener.Close();
            return false;
        }
    }

    public void Dispose()
    {
        m_Listener.Close();
    }

    private void OnRequest(IAsyncResult result)
    {
        HttpListenerContext context;
        try
        {
            context = m_Listener.EndGetContext(result);
            m_Listener.BeginGetContext(OnRequest, null);
        }
        catch (Exception)
        {
            return; // closed
        }

        HttpListenerRequest request = context.Request;
        if (Hung)
        {
            Console.WriteLine("GameServer: " + request.HttpMethod + " " + request.Url.PathAndQuery + " -> (no answer, hung)");
            return;
        }
        byte[] body;
        using (MemoryStream read = new MemoryStream())
        {
            request.InputStream.CopyTo(read);
            body = read.ToArray();
        }
        string text = Encoding.UTF8.GetString(body);
        Answer answer;
        lock (m_Lock)
        {
            try
            {
                answer = Route(request, body, text);
            }
            catch (Exception e)
            {
                answer = Answer.Error(400, "BAD_REQUEST: " + e.Message);
            }
        }

        string reply = answer.Body.ToJson();
        Console.WriteLine("GameServer: " + request.HttpMethod + " " + request.Url.PathAndQuery + (text.Length > 0 ? " " + Cut(text) : "") +
                          " -> " + answer.Status + " " + Cut(reply));
        byte[] data = Encoding.UTF8.GetBytes(reply);
        context.Response.StatusCode = answer.Status;
        context.Response.ContentType = "application/json";
        context.Response.ContentLength64 = data.Length;
        context.Response.OutputStream.Write(data, 0, data.Length);
        context.Response.Close();
    }

    private Answer Route(HttpListenerRequest request, byte[] body, string text)
    {
        if (Down)
            return Answer.Error(503, "SERVER_DOWN");

        string method = request.HttpMethod;
        string[] parts = request.Url.AbsolutePath.Trim('/').Split('/');
        if (parts[0] == "")
            return new Answer(200, Json("status", "ok")); // the game asking whether the server is up
        if (parts[0] == "directory")
            return Directory();
        if (parts[0] == "analytics" && parts.Length == 4 && parts[2] == "event" && method == "POST")
            return Analytics(request, body, text);
        if (parts[0] != "mobile" || parts.Length != 3)
            return Answer.Error(404, "NOT_FOUND");

        if (ClientOutOfDate)
            return Answer.Error(400, "OUT_OF_DATE_CLIENT");
        string what = parts[1], id = parts[2];
        JsonData sent = text.Length > 0 ? JsonMapper.ToObject(text) : new JsonData();
        if (what == "account" && method == "PUT")
            return LogIn(id, sent);

        Player player;
        if (!m_Players.TryGetValue(id, out player))
            return Answer.Error(404, "NO_SUCH_ACCOUNT");
        switch (method + " " + what)
        {
            case "GET account": return new Answer(200, player.Account(Rankings(player, null)));
            case "GET balance": return new Answer(200, player.Balance());
            case "GET inventory": return new Answer(200, player.Inventory());
            case "PUT inventory": return player.Consume((string)sent["item_id"], (int)sent["quantity"]);
            case "PUT purchase": return player.Purchase(sent);
            case "PUT reward": return player.Reward((string)sent["reward_id"]);
            case "PUT progress": return player.SubmitProgress(sent);
            case "PUT save": return player.Save(sent);
            case "GET scorebeat": return ScoreBeat(player, int.Parse(request.QueryString["level"]), int.Parse(request.QueryString["score"]));
            case "GET leaderboard": return Leaderboard(player, request.QueryString["filter"], request.QueryString["levels"]);
        }
        return Answer.Error(404, "NOT_FOUND");
    }

    private Answer Directory()
    {
        JsonData directory = new JsonData();
        directory["game"] = Json("url", Address);
        directory["analytics"] = Json("url", Address + "/analytics");
        return new Answer(200, directory);
    }

    // A player logs in with the device's id or a Facebook id; the account is made at the first
    // login, and each login brings the player's friends up to date.
    private Answer LogIn(string id, JsonData sent)
    {
        Player player;
        if (!m_Players.TryGetValue(id, out player))
            m_Players[id] = player = new Player(id);
        player.Friends.Clear();
        if (sent.Keys.Contains("friends"))
            foreach (JsonData friend in sent["friends"])
                player.Friends.Add((string)friend);
        return new Answer(200, Json("id", id));
    }

    // The player and those of their friends that the server knows.
    private List<Player> MeAndFriends(Player player)
    {
        List<Player> players = new List<Player> { player };
        foreach (string id in player.Friends)
        {
            Player friend;
            if (m_Players.TryGetValue(id, out friend) && !players.Contains(friend))
                players.Add(friend);
        }
        return players;
    }

    // For each level asked for (all that any of them played when none are), the player's and their
    // friends' best scores, best first; and how far each friend has got (the furthest level,
    // counted from 1).
    private JsonData Rankings(Player player, string levels)
    {
        List<Player> players = MeAndFriends(player);
        SortedSet<int> asked = new SortedSet<int>();
        if (!string.IsNullOrEmpty(levels))
        {
            foreach (string level in levels.Split(','))
                if (level.Length > 0)
                    asked.Add(int.Parse(level));
        }
        else
        {
            foreach (Player p in players)
                asked.UnionWith(p.Progress.Keys);
        }

        JsonData campaign = Json();
        foreach (int level in asked)
        {
            List<Player> scored = players.FindAll(p => p.Progress.ContainsKey(level));
            scored.Sort((a, b) => b.BestScore(level).CompareTo(a.BestScore(level)));
            JsonData board = Json();
            foreach (Player p in scored)
                board[p.Id] = p.BestScore(level);
            campaign[level.ToString()] = board;
        }

        JsonData rankings = new JsonData();
        rankings["campaign"] = campaign;
        rankings["progress"] = Progress(players);
        return rankings;
    }

    private JsonData Progress(List<Player> players)
    {
        JsonData progress = Json();
        for (int i = 1; i < players.Count; i++)
            if (players[i].Progress.Count > 0)
                progress[players[i].Id] = players[i].Progress.Keys.Max();
        return progress;
    }

    private Answer Leaderboard(Player player, string filter, string levels)
    {
        if (filter == "progress")
            return new Answer(200, Json("progress", Progress(MeAndFriends(player))));
        return new Answer(200, Json("rankings", Rankings(player, levels)));
    }

    // The friends whose best on the level the score beats and the player's own best did not,
    // best first. Asked before the new score is submitted.
    private Answer ScoreBeat(Player player, int level, int score)
    {
        List<Player> beaten = MeAndFriends(player).FindAll(p => p != player && p.Progress.ContainsKey(level) &&
                                                               p.BestScore(level) < score && p.BestScore(level) >= player.BestScore(level));
        beaten.Sort((a, b) => b.BestScore(level).CompareTo(a.BestScore(level)));
        JsonData friends = new JsonData();
        friends.SetJsonType(JsonType.Array);
        foreach (Player p in beaten)
            friends.Add(p.Id);
        return new Answer(200, Json("friends", friends));
    }

    // A batch of analytics events, taken only when its Api-Signature is the one the game's
    // Encryption makes from the request's verb, host, path, transaction, timestamp and body.
    private Answer Analytics(HttpListenerRequest request, byte[] body, string text)
    {
        string bodyHash;
        using (SHA256 sha = SHA256.Create())
            bodyHash = BitConverter.ToString(sha.ComputeHash(body)).Replace("-", "").ToLowerInvariant();
        string canonical = "POST\n" + request.Url.Host.ToLowerInvariant() + "\n" + request.Url.PathAndQuery + "\n" +
                           request.Headers["Api-Transaction"] + "\n" + request.Headers["Api-Timestamp"] + "\n" + bodyHash;
        string signature;
        using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(SigningKey)))
            signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(canonical)));
        if (signature != request.Headers["Api-Signature"])
            return Answer.Error(401, "BAD_SIGNATURE");
        return new Answer(200, Json("accepted", JsonMapper.ToObject(text).Count));
    }

    private static string Cut(string text)
    {
        return text.Length <= LoggedLength ? text : text.Substring(0, LoggedLength) + "...";
    }

    internal static JsonData Json()
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        return data;
    }

    internal static JsonData Json(string key, JsonData value)
    {
        JsonData data = new JsonData();
        data[key] = value;
        return data;
    }
}

/// <summary>
/// A status and a JSON body; a refusal carries its reason as "error".
/// </summary>
internal sealed class Answer
{
    public readonly int Status;
    public readonly JsonData Body;

    public Answer(int status, JsonData body)
    {
        Status = status;
        Body = body;
    }

    public static Answer Error(int status, string error)
    {
        return new Answer(status, GameServer.Json("error", error));
    }
}
