/*
 * Exercises the game's HTTP layer and the online managers built on it, running the game's frames
 * while requests are in flight. Low-level tests point T17HTTPRequest at a one-shot HttpListener or
 * at a port where nothing listens. The rest start the game against a GameServer whose directory
 * URL reaches the game through the Program.DirectorySetting environment variable. They wait with
 * RunUntil for login and sync, then act as the player or, through Send, as another player. Each
 * test asserts its condition after waiting, because RunUntil ends silently when its rounds run
 * out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;
using UnityEngine;
using Xunit;

// The game's requests to its server (a stand-in, stubs/GameServer), seen through the game's own
// classes.
public class OnlineTests : OwnServerTests
{
    // A run of the game from the start, with a new data folder, against a server stand-in of its own.
    private static GameServer BeginWithServer(string folder, bool down = false)
    {
        // Down is set before Program.Begin, so the run's first requests already meet an
        // unavailable server when the caller asks for that.
        GameServer server = new GameServer { Down = down };
        // Set before Program.Begin so that the run starting there is given this server's directory
        // URL.
        Environment.SetEnvironmentVariable(Program.DirectorySetting, server.DirectoryUrl);
        Program.Begin(GameRun.NewFolder("game-tests", folder));
        return server;
    }

    // Logged in, and the sync that follows a login is over.
    private static bool Synced()
    {
        // Used as the wait condition before a test reads anything that arrives with the sync.
        return OnlineAccountMan.IsLoggedIn() && !ServerMan.instance.IsSyncingServerData();
    }

    // A request of the test's own to the game's server, as another player's phone would send it.
    private static JsonData Send(BestHTTP.HTTPMethods method, string path, params object[] fields)
    {
        JsonData reply = null;
        bool answered = false;
        // Addressed to OnlineDirectoryService.GameURL, the game server that the directory named,
        // so the request reaches the same server the game uses.
        T17HTTPRequest request = new T17HTTPRequest(method, OnlineDirectoryService.GameURL, path, (code, message, data) =>
        {
            reply = data;
            answered = true;
        });
        // fields are name/value pairs: ("level", 1, "highscore", 500) adds level=1 and
        // highscore=500; a trailing name with no value is skipped by the i + 1 bound.
        for (int i = 0; i + 1 < fields.Length; i += 2)
            request.AddPayloadParameter((string)fields[i], fields[i + 1]);
        request.Send();
        // reply stays null if no answer came before RunUntil's rounds ran out.
        RunUntil(() => answered);
        return reply;
    }

    private static int FreePort()
    {
        // Port 0 lets the system pick an unused loopback port; the probe is stopped at once and
        // only the number is kept, either for a listener to bind or, in the connect test, for
        // nothing to listen on.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    // Runs frames (and a queue of the test's own) until the condition holds, for at most ten
    // seconds of wall clock.
    private static void RunUntil(Func<bool> done, HTTPRequestQueue queue = null)
    {
        // At most 1000 rounds, each one frame of Program.FrameTime plus a 10 ms sleep that gives
        // listener callbacks and network replies time to arrive between frames.
        for (int i = 0; i < 1000 && !done(); i++)
        {
            PlayerLoop.RunFrame(Program.FrameTime);
            // A queue created by the test is updated here once per round, after the frame.
            if (queue != null)
                queue.Update();
            Thread.Sleep(10);
        }
    }

    [Fact]
    public void ARequestSendsItsPayloadAsJsonAndHandsOnTheReply()
    {
        PlayerLoop.Reset();
        int port = FreePort();
        HttpListener server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        string method = null, body = null;
        // Answers exactly one request, since BeginGetContext is not called again; the test sends
        // only one.
        server.BeginGetContext(result =>
        {
            HttpListenerContext context = server.EndGetContext(result);
            method = context.Request.HttpMethod;
            body = new StreamReader(context.Request.InputStream).ReadToEnd();
            // A fixed reply whose currencies.wool value of 250 is checked once the callback has
            // handed it on as parsed JSON.
            byte[] reply = Encoding.UTF8.GetBytes("{\"currencies\":{\"wool\":250}}");
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }, null);

        int status = 0;
        JsonData data = null;
        T17HTTPRequest request = new T17HTTPRequest(BestHTTP.HTTPMethods.Put, "http://127.0.0.1:" + port, "/mobile/progress/7", (code, message, json) =>
        {
            status = code;
            data = json;
        });
        request.AddPayloadParameter("level", 3);
        request.AddPayloadParameter("name", "Level 3");
        request.Send();
        // The callback's status is the only sign of an answer; the listener is stopped only after
        // it.
        RunUntil(() => status != 0);
        server.Stop();

        Assert.Equal("PUT", method);
        // The body is JSON: the level payload comes back as the number 3 and the name as a string.
        JsonData sent = JsonMapper.ToObject(body);
        Assert.Equal(3, (int)sent["level"]);
        Assert.Equal("Level 3", (string)sent["name"]);
        Assert.Equal(OnlineDefs.RequestStatus.Success, status);
        Assert.Equal(250, (int)data["currencies"]["wool"]);
        Assert.Equal(T17HTTPRequest.State.Complete, request.state);
    }

    [Fact]
    public void ARequestThatCannotConnectReportsAStatusTheQueueRetries()
    {
        PlayerLoop.Reset();
        int status = 0;
        // Nothing listens on the freshly released port, so the connection fails and the reported
        // status is RetryLater.
        T17HTTPRequest request = new T17HTTPRequest(BestHTTP.HTTPMethods.Get, "http://127.0.0.1:" + FreePort(), "/mobile/account/7", (code, message, json) => status = code);
        request.Send();
        RunUntil(() => status != 0);
        Assert.Equal(OnlineDefs.RequestStatus.RetryLater, status);
    }

    [Fact]
    public void TheGameLogsInOnceTheDirectoryAnswersAndSyncsBackWhatThePlayerKeptThere()
    {
        using (GameServer server = BeginWithServer("sync-a", down: true))
        {
            // The directory does not answer at first; it is asked again 15 s later.
            Program.RunFrames(1);
            // Frames run until the first directory request has failed and none is active, so
            // Reachable is read after that failure.
            RunUntil(() => BestHTTP.HTTPManager.NumActiveRequests == 0);
            Assert.False(OnlineDirectoryService.Reachable);
            // With the server back up, a later retry can reach it, and RunUntil(Synced) waits
            // through login and sync.
            server.Down = false;
            RunUntil(Synced);
            Assert.True(Synced());

            EventMan.OnRatedTheApp();
            // Submits level 0 with a score of 1200; the new install below reads back that score
            // and two stars.
            ServerMan.instance.SubmitProgress(0, 1200, true, true, false, false, 10f, 12, false, null);
            foreach (OnlineDefs.ValueMergeBehaviour merge in Enum.GetValues(typeof(OnlineDefs.ValueMergeBehaviour)))
            {
                // Each merge rule saves 5 and then 3 under its own name as the key, so the
                // read-back shows the rule: KeepHigh keeps 5, while KeepLow and Replace end at 3.
                ServerMan.instance.SaveValue(merge.ToString(), 5, merge);
                ServerMan.instance.SaveValue(merge.ToString(), 3, merge);
            }
            // The second install starts only after every queued request has reached the server.
            RunUntil(() => ServerMan.instance.IsRequestQueueEmpty());

            // Installed anew, the game gets back the wool (300 for the rating, 50 a star), the
            // progress, the values saved as each merge rule says, and the server's config.
            Program.Begin(GameRun.NewFolder("game-tests", "sync-b"));
            RunUntil(Synced);
            Assert.Equal(400, VirtualCurrencyMan.Instance.GetBalance());
            Assert.Equal(1200, PlayerProgressMan.Instance.GetLevelData(0).GetBestScore());
            Assert.Equal(2, PlayerProgressMan.Instance.GetLevelData(0).GetNumberOfStarsAchieved());
            Assert.Equal(5, SaveData.GetInt("KeepHigh"));
            Assert.Equal(3, SaveData.GetInt("KeepLow"));
            Assert.Equal(3, SaveData.GetInt("Replace"));
            Assert.Equal(3, InventoryMan.instance.MaxSkips);

            // Back after a minute or more away, a new session syncs again; after less, it does not.
            Program.Step("pause:59");
            Assert.False(ServerMan.instance.IsSyncingServerData());
            Program.Step("pause:61");
            Assert.True(ServerMan.instance.IsSyncingServerData());
        }
    }

    [Fact]
    public void ADirectoryWithoutAnalyticsServesAndALoginAskedAsAnotherEndsIsSent()
    {
        using (GameServer server = new GameServer())
        {
            int port = FreePort();
            HttpListener directory = new HttpListener();
            directory.Prefixes.Add("http://127.0.0.1:" + port + "/");
            directory.Start();
            // A directory of the test's own that answers its one request with only a game url; it
            // is stopped once the sync is done.
            directory.BeginGetContext(result =>
            {
                HttpListenerContext context = directory.EndGetContext(result);
                // server.Address becomes game.url, so the game's later requests go to the
                // GameServer.
                byte[] reply = Encoding.UTF8.GetBytes("{\"game\":{\"url\":\"" + server.Address + "\"}}");
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }, null);
            // The /directory path on this listener replaces the GameServer's own directory for
            // this run.
            Environment.SetEnvironmentVariable(Program.DirectorySetting, "http://127.0.0.1:" + port + "/directory");
            Program.Begin(GameRun.NewFolder("game-tests", "directory"));
            RunUntil(Synced);
            directory.Stop();
            Assert.True(Synced());

            // A second login, asked as the first ends, is sent once that one is over.
            int logins = 0;
            OnlineAccountMan.instance.LoginUsingDeviceId((code, text) =>
            {
                // The second LoginUsingDeviceId is asked from inside the first one's callback;
                // logins reaches 2 only when it completes, and Synced must hold again afterwards.
                if (++logins == 1)
                    OnlineAccountMan.instance.LoginUsingDeviceId((again, message) => logins++);
            });
            RunUntil(() => logins == 2 && Synced());
            Assert.Equal(2, logins);
            Assert.True(Synced());
        }
    }

    [Fact]
    public void TheBalanceTakesOnlyAReadableWoolValueInAnyLocale()
    {
        Program.Begin(GameRun.NewFolder("game-tests", "balance"));
        VirtualCurrencyMan.Instance.SetBalance(250);
        // A reply with no wool entry leaves the balance at 250.
        VirtualCurrencyMan.Instance.OnBalanceReceived(JsonMapper.ToObject("{\"currencies\":{}}"));
        Assert.Equal(250, VirtualCurrencyMan.Instance.GetBalance());

        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // Under de-DE a period is a group separator, so a culture-dependent parse of "12.7" would
        // give 127; the expected 12 shows the value is read with invariant rules and its fraction
        // dropped. The culture is restored in the finally block so later tests are not affected.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            VirtualCurrencyMan.Instance.OnBalanceReceived(JsonMapper.ToObject("{\"currencies\":{\"wool\":\"12.7\"}}"));
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
        Assert.Equal(12, VirtualCurrencyMan.Instance.GetBalance());
    }

    [Fact]
    public void QueuedRequestsBackOffWhileTheServerIsDownAndOutliveTheirQueue()
    {
        using (GameServer server = BeginWithServer("queue"))
        {
            RunUntil(Synced);
            // This account path reads the player's stored data straight from the server, bypassing
            // the game's own state.
            string account = "/mobile/account/" + OnlineAccountMan.instance.player.id;
            server.Down = true;
            // Created by the test, so each RunUntil below is handed this queue to update.
            HTTPRequestQueue queue = new HTTPRequestQueue(OnlineDefs.RequestType.Rewards);
            for (int value = 1; value <= 2; value++)
            {
                // Both saves use the replace merge, with values 1 and then 2, so the server's
                // final value shows which one arrived last.
                T17HTTPRequest save = new T17HTTPRequest(BestHTTP.HTTPMethods.Put, null, "/mobile/save/" + OnlineAccountMan.instance.player.id, null);
                save.AddPayloadParameter("order", new Dictionary<string, object> { { "value", value }, { "type", "replace" } });
                queue.Push(save);
            }
            // With the server down, the first failure sets a 10 s retry wait and the next one
            // doubles it to 20 s.
            RunUntil(() => queue.QueueRetryTime > 0f, queue);
            Assert.Equal(10f, queue.QueueRetryTime);
            RunUntil(() => queue.QueueRetryTime > 10f, queue);
            Assert.Equal(20f, queue.QueueRetryTime);

            // A new queue reads the requests back from the file, and sends them in their order.
            HTTPRequestQueue restarted = new HTTPRequestQueue(OnlineDefs.RequestType.Rewards);
            restarted.Deserialize();
            Assert.Equal(2, restarted.Count);
            server.Down = false;
            RunUntil(() => restarted.Count == 0, restarted);
            // Reading back 2 means both saves were sent in push order, with 2 replacing 1.
            Assert.Equal(2, (int)Send(BestHTTP.HTTPMethods.Get, account)["save"]["order"]);

            // Refused for another reason than the server's state (no such item held), a request
            // is dropped.
            T17HTTPRequest consume = new T17HTTPRequest(BestHTTP.HTTPMethods.Put, null, "/mobile/inventory/" + OnlineAccountMan.instance.player.id, null);
            consume.AddPayloadParameter("item_id", "normal_hint");
            consume.AddPayloadParameter("quantity", 1);
            // No normal_hint is held, so the server refuses the consume; that refusal empties the
            // queue and leaves QueueRetryTime at 0.
            restarted.Push(consume);
            RunUntil(() => restarted.Count == 0, restarted);
            Assert.Equal(0f, restarted.QueueRetryTime);
        }
    }

    [Fact]
    public void ALevelThatBeatsAFacebookFriendRanksThemAboveAndItsShareIsRewarded()
    {
        // Sets the FB account the game logs in as, with one friend; the finally block sets it back
        // to nulls so that later tests start without it.
        FB.SetAccount("fb-me", "Me", new Dictionary<string, string> { { "fb-friend", "Friend" } });
        try
        {
            using (GameServer server = BeginWithServer("facebook"))
            {
                RunUntil(Synced);
                // The friend has scored 500 on the first level, on their own phone.
                Send(BestHTTP.HTTPMethods.Put, "/mobile/account/fb-friend", "type", "facebook");
                // Level 1 in this request is the game's level 0: the friend's 500 appears on level
                // 0's board below.
                Send(BestHTTP.HTTPMethods.Put, "/mobile/progress/fb-friend", "level", 1, "highscore", 500, "star1", true);

                int login = 0;
                OnlineAccountMan.instance.LoginToFacebook((code, text) => login = code);
                RunUntil(() => login != 0 && Synced());
                Assert.Equal(OnlineDefs.RequestStatus.Success, login);
                Assert.Equal("fb-me", OnlineAccountMan.instance.player.id);
                Texture picture = null;
                // Requested here, but checked as non-null only after the later waits have let its
                // reply arrive.
                OnlineAccountMan.instance.GetUserPicture("fb-friend", texture => picture = texture);

                // Starts from no shares, so the single share counted after the level comes from
                // that completion.
                ShareMan.Instance.ClearAllShares();
                EventMan.OnLevelCompleted(0, "Level 1", 1200, true, true, false, false, 10f, 12);
                // The cached score for fb-me reaching 1200 shows that the completion's submission
                // has been answered.
                RunUntil(() => LeaderboardMan2.instance.GetCachedScore(0, "fb-me") == 1200);
                List<LeaderboardMan2.LeaderboardEntry> board = null;
                LeaderboardMan2.instance.GetLeaderboard(0, entries => board = entries);
                // Higher score first: fb-me with 1200 ranks above the friend's 500.
                Assert.Equal(new[] { "fb-me", "fb-friend" }, board.ConvertAll(entry => entry.id));
                Assert.Equal(1, ShareMan.Instance.GetNumSharesAvailable());
                Assert.NotNull(picture);

                // The level's info shows them in its leaderboard's rows, and the unknown user after.
                RunUntil(() => MenuScene.Exists() && Synced());
                Program.Step("seconds:1");
                Program.Step("tap:Node0/Level/Active");
                RunUntil(() => BestHTTP.HTTPManager.NumActiveRequests == 0);
                // In scored rows the Name label holds the score (1200, 500) and Rank holds the
                // position; the third row's name is the text key as it stands.
                Transform rows = GameObject.Find("LevelInfoPopUp(Clone)/Leaderboard").transform;
                Assert.Equal(new[] { "1200 1", "500 2", "FEText.FakeUser3 3" }, new[] { "Entry1", "Entry2", "Entry3" }.Select(
                    row => rows.Find(row + "/Name").GetComponent<UILabel>().text + " " + rows.Find(row + "/Rank").GetComponent<UILabel>().text));
                Assert.True(rows.Find("LoggedIn").gameObject.activeSelf);
                Program.Step("tap:CloseButton");

                // Shared as the results' share button does it when logged out: the login popup,
                // which a cancelled login leaves open (under the failure's popup); a login opens the
                // share popup, whose post earns the share's wool and closes it.
                FB.SetAccount(null, null, null);
                MenuScene.Instance.CreatePopup("Popups/LoginToSharePopUp");
                // The account was set to nulls above, so this login fails; tapping OkayButton then
                // closes the failure popup and leaves LoginToSharePopUp open.
                Program.Step("tap:LoginButton");
                RunUntil(Synced);
                Program.Step("tap:OkayButton");
                Assert.NotNull(GameObject.Find("LoginToSharePopUp(Clone)"));
                FB.SetAccount("fb-me", "Me", new Dictionary<string, string> { { "fb-friend", "Friend" } });
                Program.Step("tap:LoginButton");
                RunUntil(() => GameObject.Find("SharePopUp(Clone)") != null && Synced());
                // The reward shown is 100, the same amount the post later adds to the balance.
                Assert.Equal("100", GameObject.Find("SharePopUp(Clone)/ShareButton/Reward").GetComponent<UILabel>().text);
                Program.Step("tap:ShareButton");
                // Waits until the queued share reward has been sent and every answer is in before
                // checking shares and balance.
                RunUntil(() => ServerMan.instance.IsRequestQueueEmpty() && BestHTTP.HTTPManager.NumActiveRequests == 0);
                Assert.Equal(0, ShareMan.Instance.GetNumSharesAvailable());
                Assert.Null(GameObject.Find("SharePopUp(Clone)"));
                // As the server counts it: 50 for each new star, 100 for the post.
                Assert.Equal(200, VirtualCurrencyMan.Instance.GetBalance());
            }
        }
        finally
        {
            FB.SetAccount(null, null, null);
        }
    }

    [Fact]
    public void ALoginFromTheOpenLeaderboardShowsTheFriendsScoresOnceTheServerHasAnswered()
    {
        FB.SetAccount("fb-me", "Me", new Dictionary<string, string> { { "fb-friend", "Friend" } });
        try
        {
            using (GameServer server = BeginWithServer("leaderboard-login"))
            {
                // The menu is up and synced before the friend's data is put on the server, so only
                // the later login fetches it.
                RunUntil(() => MenuScene.Exists() && Synced());
                Send(BestHTTP.HTTPMethods.Put, "/mobile/account/fb-friend", "type", "facebook");
                Send(BestHTTP.HTTPMethods.Put, "/mobile/progress/fb-friend", "level", 1, "highscore", 500, "star1", true);
                Program.Step("seconds:1");
                Program.Step("tap:Node0/Level/Active");
                Program.Step("tap:Leaderboard");
                // Tapping Leaderboard while not logged in to FB starts that login; the wait covers
                // the login, the sync and every request the board makes, after which the first row
                // shows the friend's 500.
                RunUntil(() => OnlineAccountMan.instance.IsLoggedInToFacebook() && Synced() && BestHTTP.HTTPManager.NumActiveRequests == 0);
                Assert.Equal("500", GameObject.Find("LevelInfoPopUp(Clone)/Leaderboard/Entry1/Name").GetComponent<UILabel>().text);
            }
        }
        finally
        {
            FB.SetAccount(null, null, null);
        }
    }

    [Fact]
    public void TheLeaderboardKeepsOnlyThePlayerAndTheirFriends()
    {
        Program.Begin(GameRun.NewFolder("game-tests", "leaderboard"));
        OnlineAccountMan.instance.friends.Add(new OnlineUserProfile("friend", "Friend"));
        string me = OnlineAccountMan.instance.player.id;
        // Campaign key "2" is level index 1 and "x" is not a level. Progress 3 for the friend
        // reads back as furthest progress 2. Scores given as text ("900") or with a fraction
        // (650.9 becomes 650) are taken, while stranger, neither the player nor a friend, is left
        // out and reads -1.
        JsonData data = JsonMapper.ToObject("{\"rankings\":{\"campaign\":{\"2\":{\"friend\":\"900\",\"stranger\":800,\"" + me +
                                            "\":650.9},\"x\":{\"friend\":1}},\"progress\":{\"friend\":3}}}");
        Assert.True(LeaderboardMan2.instance.DecodeLeaderboardData(data));
        Assert.Equal(900, LeaderboardMan2.instance.GetCachedScore(1, "friend"));
        Assert.Equal(650, LeaderboardMan2.instance.GetCachedScore(1, me));
        Assert.Equal(-1, LeaderboardMan2.instance.GetCachedScore(1, "stranger"));
        Assert.Equal(2, OnlineAccountMan.instance.GetFriend("friend").FurthestProgress);
        // Data with no rankings object makes the decode return false.
        Assert.False(LeaderboardMan2.instance.DecodeLeaderboardData(JsonMapper.ToObject("{\"progress\":{}}")));
    }

    [Fact]
    public void TheAnalyticsSignatureCoversEachOfItsInputs()
    {
        Encryption.RequestInfo request;
        request.m_Data = Encoding.UTF8.GetBytes("[{\"Name\":\"Launched\"}]");
        request.m_HttpVerb = "post";
        request.m_UriHost = "127.0.0.1";
        request.m_UriPath = "/analytics/game/event/me";
        request.m_TransactionID = "device.1";
        // Seven copies of one request; each copy from index 1 on changes exactly one input.
        Encryption.RequestInfo[] requests = { request, request, request, request, request, request, request };
        requests[1].m_HttpVerb = "POST";
        requests[2].m_HttpVerb = "put";
        requests[3].m_UriHost = "127.0.0.2";
        requests[4].m_UriPath = "/analytics/game/event/you";
        requests[5].m_TransactionID = "device.2";
        requests[6].m_Data = Encoding.UTF8.GetBytes("[]");

        // Signed within one second, so that all share one timestamp: the time of signing.
        string[] signatures = new string[requests.Length];
        string timestamp = null, other;
        for (int i = 0; i < requests.Length; i++)
        {
            Encryption.GetRequestSignature(requests[i], out signatures[i], out other);
            // A timestamp that differs from the previous one means the second changed mid-loop: i
            // is set to -1, so after the increment the loop signs all seven again from index 0
            // against the new timestamp.
            if (timestamp != null && other != timestamp)
                i = -1;
            timestamp = other;
        }
        // The timestamp is in Unix seconds and must lie within the 5 s before now.
        long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        Assert.InRange(long.Parse(timestamp), now - 5, now);
        // The verb's case aside, each input changes the signature.
        Assert.Equal(signatures[0], signatures[1]);
        // Seven signatures, with only 0 and 1 equal, give six distinct values, so every other
        // input changed the result.
        Assert.Equal(requests.Length - 1, new HashSet<string>(signatures).Count);
    }
}
