using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;
using UnityEngine;
using Xunit;

// The game's requests to its server, and the store's billing, seen through the game's own classes.
public class OnlineTests
{
    private static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    // Runs frames until the condition holds, for at most ten seconds of wall clock.
    private static void RunUntil(System.Func<bool> done)
    {
        for (int i = 0; i < 1000 && !done(); i++)
        {
            PlayerLoop.RunFrame(Program.FrameTime);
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
        server.BeginGetContext(result =>
        {
            HttpListenerContext context = server.EndGetContext(result);
            method = context.Request.HttpMethod;
            body = new StreamReader(context.Request.InputStream).ReadToEnd();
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
        RunUntil(() => status != 0);
        server.Stop();

        Assert.Equal("PUT", method);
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
        T17HTTPRequest request = new T17HTTPRequest(BestHTTP.HTTPMethods.Get, "http://127.0.0.1:" + FreePort(), "/mobile/account/7", (code, message, json) => status = code);
        request.Send();
        RunUntil(() => status != 0);
        Assert.Equal(OnlineDefs.RequestStatus.RetryLater, status);
    }

    [Fact]
    public void TheStoreAnswersUnpaid()
    {
        Program.Begin(Path.Combine(Path.GetTempPath(), "game-tests", "billing"));
        RunUntil(() => IAPMan.Instance.IsProductValid("fm_bagowool1"));
        Assert.True(IAPMan.Instance.CanMakePayments());
        Assert.NotEqual(string.Empty, IAPMan.Instance.GetLocalizedProductCost("fm_bagowool1"));
        Assert.NotEqual(-1, ShopData.GetShopItemIndex("fm_bagowool1"));

        Assert.True(IAPMan.Instance.PurchaseProduct("fm_bagowool1"));
        Assert.True(IAPMan.Instance.IsProcessingPurchase());
        RunUntil(() => !IAPMan.Instance.IsProcessingPurchase());
        Assert.Equal(IAPMan.ResultCode.PurchaseFailed, IAPMan.Instance.GetPurchaseResultCode());
    }
}
