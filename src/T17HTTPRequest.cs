using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using BestHTTP;
using LitJson;

/// <summary>
/// One request to the game's server: a method, a host and a path, a JSON body built from payload
/// parameters, and a callback that gets the status code, the reply's text and its body parsed as
/// JSON. Serializable so HTTPRequestQueue can keep unsent requests in its files; the callback and
/// the reply are not saved.
/// </summary>
[Serializable]
public class T17HTTPRequest
{
    public enum State
    {
        Initial,        // built, not sent yet
        InProgress,     // sent, the reply is not taken in yet
        Complete,       // the reply, or the failure, is taken in
        Invalid         // read back from a queue file of an older format
    }

    // Raise this whenever the saved fields change, so requests saved in an older format are dropped.
    private const int SerialisationVersion = 1;

    public string host;
    private HTTPMethods m_Method;
    private string m_Path;
    private Dictionary<string, object> m_Payload = new Dictionary<string, object>();
    private State m_State = State.Initial;
    private int m_ResponseCode;
    private bool m_AutoComplete = true;
    [OptionalField]
    private int m_Version = SerialisationVersion;

    [NonSerialized] private OnlineDefs.OnlineRequestCallback m_Callback;
    [NonSerialized] private bool m_ReplyArrived;
    [NonSerialized] private HTTPResponse m_Reply;
    [NonSerialized] private string m_ReplyError;
    [NonSerialized] private string m_ResponseMessage;
    [NonSerialized] private JsonData m_ResponseData;

    public T17HTTPRequest(HTTPMethods method, string host, string path, OnlineDefs.OnlineRequestCallback callback)
    {
        this.host = host;
        m_Method = method;
        m_Path = path;
        m_Callback = callback;
    }

    public State state { get { return m_State; } }
    public int ResponseCode { get { return m_ResponseCode; } }

    /// <summary>
    /// True (the default): the request takes in its reply and calls its callback as the reply
    /// arrives. False: its owner takes the reply in by calling Update each frame, and calls the
    /// callback itself with ExecuteCompletionCallback.
    /// </summary>
    public bool AutoComplete
    {
        get { return m_AutoComplete; }
        set { m_AutoComplete = value; }
    }

    /// <summary>
    /// Adds a field to the JSON object sent as the body. Values are numbers, strings, bools,
    /// lists and dictionaries of them.
    /// </summary>
    public void AddPayloadParameter(string key, object value)
    {
        m_Payload[key] = value;
    }

    /// <summary>
    /// A request goes out once at a time; one that has completed goes out again only when resend
    /// is asked for (as Resend does).
    /// </summary>
    public void Send(bool resend = false)
    {
        if (m_State == State.InProgress || m_State == State.Invalid || (m_State == State.Complete && !resend))
        {
            Log.WarningOut("T17HTTPRequest::Send - not sending " + m_Method + " " + m_Path + " in state " + m_State);
            return;
        }
        m_State = State.InProgress;
        m_ReplyArrived = false;

        // Requests made before the directory service answered have no host yet: they fail as a
        // connection would, with a status the queue retries.
        // The setting GAME_DIRECTORY_URL, when given, is asked in place of the directory service
        // (the one request without a path), e.g. a server on this machine.
        string address = m_Path == null ? Environment.GetEnvironmentVariable("GAME_DIRECTORY_URL") ?? host : host;
        Uri uri;
        if (!Uri.TryCreate(address + m_Path, UriKind.Absolute, out uri))
        {
            OnReply(null, "NO_SERVER_ADDRESS");
            return;
        }

        HTTPRequest request = new HTTPRequest(uri, m_Method, (HTTPRequest sent, HTTPResponse response) =>
        {
            OnReply(response, sent.Exception != null ? sent.Exception.Message : null);
        });
        if (m_Payload.Count > 0)
        {
            request.AddHeader("Content-Type", "application/json");
            request.RawData = Encoding.UTF8.GetBytes(JsonMapper.ToJson(m_Payload));
        }
        Log.DebugServer("T17HTTPRequest::Send - " + m_Method + " " + uri);
        request.Send();
    }

    public void Resend()
    {
        Send(true);
    }

    /// <summary>
    /// Takes in a reply that has arrived: the request becomes Complete with the reply's status,
    /// text and JSON body. No reply at all (no connection, no such host) completes it with
    /// RetryLater and the error's text.
    /// </summary>
    public void Update()
    {
        if (m_State != State.InProgress || !m_ReplyArrived)
        {
            return;
        }
        m_ResponseData = null;
        if (m_Reply == null)
        {
            m_ResponseCode = OnlineDefs.RequestStatus.RetryLater;
            m_ResponseMessage = m_ReplyError;
        }
        else
        {
            m_ResponseCode = m_Reply.StatusCode;
            m_ResponseMessage = m_Reply.DataAsText;
            if (!string.IsNullOrEmpty(m_ResponseMessage))
            {
                try
                {
                    m_ResponseData = JsonMapper.ToObject(m_ResponseMessage);
                }
                catch (JsonException)
                {
                    Log.DebugServer("T17HTTPRequest - reply to " + m_Path + " is not JSON");
                }
            }
            // The server turns away clients older than it supports; the front end then offers
            // the new version.
            if (m_ResponseData != null && m_ResponseData.IsObject && m_ResponseData.Keys.Contains("error") &&
                m_ResponseData["error"] != null && m_ResponseData["error"].IsString &&
                (string)m_ResponseData["error"] == OnlineDefs.ServerResponse.OutOfDateClient)
            {
                ServerMan.NewAppVersionAvailable = true;
            }
        }
        m_Reply = null;
        m_State = State.Complete;
        Log.DebugServer("T17HTTPRequest - " + m_Method + " " + m_Path + " answered " + m_ResponseCode);
    }

    public void ExecuteCompletionCallback()
    {
        // Requests read back from a queue file have lost their callback.
        if (m_Callback != null)
        {
            m_Callback(m_ResponseCode, m_ResponseMessage, m_ResponseData);
        }
    }

    private void OnReply(HTTPResponse response, string error)
    {
        m_Reply = response;
        m_ReplyError = error;
        m_ReplyArrived = true;
        if (m_AutoComplete)
        {
            Update();
            ExecuteCompletionCallback();
        }
    }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        // Nothing is in flight after a restart, so a request saved while in flight goes out again.
        if (m_Version != SerialisationVersion)
        {
            m_State = State.Invalid;
        }
        else if (m_State == State.InProgress)
        {
            m_State = State.Initial;
        }
    }
}
