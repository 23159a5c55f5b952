using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using BestHTTP;
using LitJson;
using UnityEngine;

/// <summary>
/// Persistent FIFO of requests of one type. Pending requests are appended to a per-type file so
/// they survive restarts, and at most MaxSimultaneousRequests are in flight at once.
/// </summary>
public class HTTPRequestQueue
{
    private const float MinQueueRetryTime = 10.0f;
    /// <summary>
    /// Retry delay doubles from MinQueueRetryTime on each retryable failure and is capped here: 10,
    /// 20, 40, ... 2560, then 3600 seconds.
    /// </summary>
    private const float MaxQueueRetryTime = 3600.0f; // 1 hour
    private const int MaxSimultaneousRequests = 1;

    /// <summary>
    /// Holds every request not yet finished, including those in flight. A request leaves this list
    /// only in OnRequestCompleted, so in-flight entries also appear in m_RequestsInProgress.
    /// </summary>
    private LinkedList<T17HTTPRequest> m_RequestList = new LinkedList<T17HTTPRequest>();
    private LinkedList<T17HTTPRequest> m_RequestsInProgress = new LinkedList<T17HTTPRequest>();
    private BinaryFormatter m_SerialisationFormatter = new BinaryFormatter { Binder = new RequestTypesBinder() };
    private String m_DataFilename;
    private float m_QueueRetryTime;
    private float m_QueueRetryTimer;
    private OnlineDefs.RequestType m_QueueRequestType;
    private bool m_SuspendUntilNoRequestsActivite = false;

    public HTTPRequestQueue(OnlineDefs.RequestType type)
    {
        // Lets make sure we only ever send one request at a time.
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

        // BestHTTP's per-server connection limit is only ever raised here, never lowered.
        if (MaxSimultaneousRequests > HTTPManager.MaxConnectionPerServer)
        {
            HTTPManager.MaxConnectionPerServer = MaxSimultaneousRequests;
        }

        m_QueueRequestType = type;
        // One file per request type, e.g. type 2 gives "<persistentDataPath>/bin2.dat", so queues
        // of different types never share a file.
        m_DataFilename = Application.persistentDataPath + "/bin" + (int)m_QueueRequestType + ".dat";
    }

    public int Count
    {
        // An in-flight request is also still in m_RequestList, so it is counted twice here and in
        // Push.
        get { return m_RequestList.Count + m_RequestsInProgress.Count; }
    }

    public float QueueRetryTime
    {
        get { return m_QueueRetryTime; }
    }

    public int Push(T17HTTPRequest theRequest, OnlineDefs.OnlineRequestCallback BusyNotifyCallback = null)
    {
        // we want to auto complete these requests after response has been processed.
        theRequest.AutoComplete = false;
        m_RequestList.AddLast(theRequest);
        // Appends only this request to the file. The whole file is rewritten only when a request
        // is removed.
        this.Serialize(theRequest);

        int count = m_RequestList.Count + m_RequestsInProgress.Count;

        // Anything beyond this single request means it has to wait, so the caller is told to
        // expect a delay.
        if (count > 1 && BusyNotifyCallback != null)
        {
            BusyNotifyCallback(OnlineDefs.RequestStatus.RetryLater, "WAITING_FOR_REQUESTS_IN_QUEUE", null);
        }

        return count;
    }

    public void Update()
    {
        // first of all lets process all our in flight request
        LinkedListNode<T17HTTPRequest> current = m_RequestsInProgress.First; 
        while (current != null)
        {
            current.Value.Update();
            if (current.Value.state == T17HTTPRequest.State.Complete)
            {
                // Take the next node before removing the current one, otherwise the walk cannot
                // continue.
                LinkedListNode<T17HTTPRequest> next = current.Next;
                OnRequestCompleted(current.Value);
                m_RequestsInProgress.Remove(current);
                current = next;
            }
            else
            {
                current = current.Next;
            }
        }

        if (m_SuspendUntilNoRequestsActivite)
        {
            // We are waiting until all current requests and queue requests are complete
            // before sending any more.

            // If any requests are in progress then return
            if (m_RequestsInProgress.Count > 0)
            {
                return;
            }

            // If requests are making their way through best http from the old way then return
            if (HTTPManager.NumActiveRequests > 0)
            {
                return;
            }

            // Sending resumes only once this queue and BestHTTP both have nothing in flight.
            m_SuspendUntilNoRequestsActivite = false;
        }

        // Lets start any other requests 
        if (m_RequestList.Count > 0 && Time.realtimeSinceStartup > m_QueueRetryTimer && CanSendRequest())
        {
            // Walks in insertion order, so requests are sent first in, first out. A request
            // already in progress has neither state and is skipped.
            foreach (T17HTTPRequest request in m_RequestList)
            {
                // we start requests that are not being proccesed or have already been completed
                // completing requests occure when we have sent a request and we do not get a response
                // we want to send a new request to the server
                if (request.state == T17HTTPRequest.State.Initial || request.state == T17HTTPRequest.State.Complete)
                {
                    // Requests queued before the directory service answered get the game URL
                    // filled in when they are actually sent.
                    if (String.IsNullOrEmpty(request.host))
                    {
                        request.host = OnlineDirectoryService.GameURL;
                    }
                    m_RequestsInProgress.AddLast(request);

                    // A request that completed and is still queued failed with a retryable code,
                    // so it is sent again rather than sent fresh.
                    if (request.state == T17HTTPRequest.State.Complete && request.ResponseCode == OnlineDefs.RequestStatus.RetryLater)
                    {
                        request.Resend();
                    }
                    else if (request.state == T17HTTPRequest.State.Complete)
                    {
                        request.Resend();
                    }
                    else
                    {
                        request.Send();
                    }
                }

                // With a limit of 1, the first eligible request blocks all later ones until it
                // completes.
                if (m_RequestsInProgress.Count >= MaxSimultaneousRequests)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Rewrites the file from m_RequestList. Call it after any removal so that completed requests
    /// are not replayed on the next load.
    /// </summary>
    public void Serialize()
    {
        // overwrite requests
        try
        {
            using (Stream stream = new FileStream(m_DataFilename, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                try
                {
                    foreach (T17HTTPRequest request in m_RequestList)
                    {
                        m_SerialisationFormatter.Serialize(stream, request);
                    }
                }
                catch (Exception e)
                {
                    Log.DebugLorveza("Exception saving the request queue (a) : " + e.Message);
                }
                finally
                {
                    stream.Close();
                }
            }
        }
        catch (Exception e)
        {
            Log.DebugLorveza("Exception opening the request queue cache file (a) : " + e.Message);
        }
    }

    public void Serialize(T17HTTPRequest theRequest)
    {
        if (theRequest == null)
        {
            return;
        }
        // append this request
        try
        {
            // Append mode creates the file if it is missing. The seek to the end changes nothing
            // but is harmless.
            using (Stream stream = new FileStream(m_DataFilename, FileMode.Append, FileAccess.Write, FileShare.None))
            {
                try
                {
                    stream.Seek(0, SeekOrigin.End);
                    m_SerialisationFormatter.Serialize(stream, theRequest);
                }
                catch (Exception e)
                {
                    Log.DebugLorveza("Exception saving the request queue (b) : " + e.Message);
                }
                finally
                {
                    stream.Close();
                }
            }
        }
        catch (Exception e)
        {
            Log.DebugLorveza("Exception opening the request queue cache file (b) : " + e.Message);
        }
    }

    /// <summary>
    /// Replaces the in-memory queue with the saved one and resets backoff, so the loaded requests
    /// may be sent on the next Update. An unreadable record stops loading, but the records read
    /// before it are kept.
    /// </summary>
    public void Deserialize()
    {
        m_RequestList.Clear();
        m_QueueRetryTime = 0.0f;
        m_QueueRetryTimer = 0.0f;
        try
        {
            using (Stream stream = new FileStream(m_DataFilename, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                try
                {
                    // read requests
                    while (stream.Position != stream.Length)
                    {
                        T17HTTPRequest theRequest = (T17HTTPRequest)m_SerialisationFormatter.Deserialize(stream);
                        // Don't add invalid requests (from old serialisation format)
                        if (theRequest.state != T17HTTPRequest.State.Invalid)
                        {
                            m_RequestList.AddLast(theRequest);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.DebugLorveza("Exception loading the request queue : " + e.Message);
                }
                finally
                {
                    stream.Close();
                }
            }
        }
        catch (Exception e)
        {
            Log.DebugLorveza("Failed to opeen the request queue cache : " + e.Message);
        }
    }

    public void SuspendUntilNoRequestsActivite()
    {
        // We want this queue to stop sending requests until we have heard a response to all current
        // http requests
        m_SuspendUntilNoRequestsActivite = true;
    }

    public void ResumeSuspendedQueue()
    {
        m_SuspendUntilNoRequestsActivite = false;
    }

    /// <summary>
    /// Clears the backoff so queued requests are sent on the next Update, provided CanSendRequest
    /// allows it.
    /// </summary>
    public void ForceRetry()
    {
        if (Count > 0)
        {
            m_QueueRetryTime = 0.0f;
            m_QueueRetryTimer = 0.0f;
        }
    }

    /// <summary>
    /// Success and non-retryable failures drop the request and rewrite the file. RetryLater and
    /// ServerError keep it queued and grow the shared backoff delay. The callback runs in every
    /// case.
    /// </summary>
    private void OnRequestCompleted(T17HTTPRequest theRequest)
    {
        // find this request in out queue
        LinkedListNode<T17HTTPRequest> pRequest = m_RequestList.Find(theRequest);
        if (pRequest != null)
        {
            // ResponseCode is compared against HTTP-style codes, 200 meaning success.
            if (theRequest.ResponseCode == OnlineDefs.RequestStatus.Success)
            {
                // valid request response
                m_QueueRetryTime = 0.0f;
                m_QueueRetryTimer = 0.0f;
                m_RequestList.Remove(pRequest);
                Serialize();
                theRequest.ExecuteCompletionCallback();
            }
            else
            {
                bool BshouldRetry = false;
                if (theRequest.ResponseCode == OnlineDefs.RequestStatus.RetryLater || theRequest.ResponseCode == OnlineDefs.RequestStatus.ServerError)
                {
                    BshouldRetry = true;
                }

                // something has gone wrong, if retry has been suggested then schedule an retry
                if (BshouldRetry)
                {
                    theRequest.ExecuteCompletionCallback();
                    if (m_QueueRetryTime == 0.0f)
                    {
                        m_QueueRetryTime = MinQueueRetryTime;
                    }
                    else
                    {
                        m_QueueRetryTime = m_QueueRetryTime * 2.0f;
                    }
                    if (m_QueueRetryTime > MaxQueueRetryTime)
                    {
                        m_QueueRetryTime = MaxQueueRetryTime;
                    }
                    // The backoff covers the whole queue. Nothing is sent until this time passes
                    // or ForceRetry is called.
                    m_QueueRetryTimer = Time.realtimeSinceStartup + m_QueueRetryTime;
                }
                else
                {
                    // we are not requesting a retry so complete
                    m_RequestList.Remove(pRequest);
                    Serialize();
                    theRequest.ExecuteCompletionCallback();
                }
            }
        }
        else if(theRequest.AutoComplete == false)
        {
            // We are not repeat sending this request because the response wasn't sucessful or the queue could not be used
            // and we have no copy of the request 
            theRequest.ExecuteCompletionCallback();
        }
    }

    /// <summary>
    /// Requests are held while there is no game URL or no login, because they would fail without
    /// them.
    /// </summary>
    private bool CanSendRequest()
    {
        if(OnlineDirectoryService.Reachable == false)
        {
            return false;
        }
        if(OnlineAccountMan.IsLoggedIn() == false)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The queue files bring back only what a queued request holds: the request, its enums, and
    /// payload values of numbers, strings, bools, lists and dictionaries. Any other type in a file
    /// stops the loading there.
    /// </summary>
    private sealed class RequestTypesBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException("Type not allowed in the request queue cache: " + typeName);
            }
            return type;
        }

        private static bool IsAllowed(Type type)
        {
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }
            if (type == typeof(T17HTTPRequest) || type == typeof(T17HTTPRequest.State) || type == typeof(HTTPMethods))
            {
                return true;
            }
            if (type.Assembly != typeof(object).Assembly)
            {
                return false;
            }
            if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type == typeof(object))
            {
                return true;
            }
            if (!type.IsGenericType || type.Namespace != "System.Collections.Generic")
            {
                return false;
            }
            foreach (Type argument in type.GetGenericArguments())
            {
                if (!IsAllowed(argument))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
