// Stands in for BestHTTP's HTTPManager: takes the requests handed to it, runs each through
// System.Net.HttpWebRequest on a worker thread, at most MaxConnectionPerServer at once to one
// server (the rest wait their turn), and calls each request's callback on the main thread from
// the player loop, through HTTPUpdateDelegator. As the plugin's, the delegator going with the app
// (here, with the engine's reset for a new run) aborts every request, so that none is answered in
// a later run.
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace BestHTTP
{
    public static class HTTPManager
    {
        private static readonly object s_Lock = new object();
        private static readonly List<HTTPRequest> s_Waiting = new List<HTTPRequest>();
        private static readonly Queue<HTTPRequest> s_Finished = new Queue<HTTPRequest>();
        private static readonly Dictionary<string, int> s_Connections = new Dictionary<string, int>();
        private static int s_Active;
        private static int s_Run;
        private static HTTPUpdateDelegator s_Delegator;

        public static int MaxConnectionPerServer = 4;

        /// <summary>
        /// Requests sent and not yet answered to their callback: waiting for a connection, on the
        /// wire, or answered and waiting for the main thread.
        /// </summary>
        public static int NumActiveRequests
        {
            get { lock (s_Lock) { return s_Active; } }
        }

        internal static void SendRequest(HTTPRequest request)
        {
            // The delegator is made on the main thread, on demand: a new scene run may have
            // destroyed the last one.
            if (s_Delegator == null)
            {
                GameObject go = new GameObject("HTTPUpdateDelegator");
                Object.DontDestroyOnLoad(go);
                s_Delegator = go.AddComponent<HTTPUpdateDelegator>();
            }
            lock (s_Lock)
            {
                s_Active++;
                request.Run = s_Run;
                s_Waiting.Add(request);
                StartWaiting();
            }
        }

        // Starts every waiting request whose server has a free connection. Called under s_Lock.
        private static void StartWaiting()
        {
            for (int i = 0; i < s_Waiting.Count; i++)
            {
                HTTPRequest request = s_Waiting[i];
                string server = request.Uri.Authority;
                int open;
                s_Connections.TryGetValue(server, out open);
                if (open >= MaxConnectionPerServer)
                {
                    continue;
                }
                s_Connections[server] = open + 1;
                s_Waiting.RemoveAt(i--);
                ThreadPool.QueueUserWorkItem(state =>
                {
                    request.Process();
                    lock (s_Lock) { s_Finished.Enqueue(request); }
                });
            }
        }

        /// <summary>
        /// Main thread, once a frame: frees the connections of the answered requests, starts those
        /// waiting for them, then calls the answered requests' callbacks.
        /// </summary>
        internal static void OnUpdate()
        {
            List<HTTPRequest> answered = new List<HTTPRequest>();
            lock (s_Lock)
            {
                while (s_Finished.Count > 0)
                {
                    HTTPRequest request = s_Finished.Dequeue();
                    s_Connections[request.Uri.Authority]--;
                    if (request.Run != s_Run)
                    {
                        continue;
                    }
                    s_Active--;
                    answered.Add(request);
                }
                StartWaiting();
            }
            foreach (HTTPRequest request in answered)
            {
                request.CallCallback();
            }
        }

        /// <summary>
        /// The app quits: the waiting requests are dropped, and those on the wire are answered to
        /// no one.
        /// </summary>
        internal static void OnQuit()
        {
            lock (s_Lock)
            {
                s_Run++;
                s_Waiting.Clear();
                s_Active = 0;
            }
        }
    }

    /// <summary>
    /// The object in the scene whose Update lets HTTPManager answer callbacks on the main thread.
    /// </summary>
    public class HTTPUpdateDelegator : MonoBehaviour
    {
        private void Update()
        {
            HTTPManager.OnUpdate();
        }

        private void OnDisable()
        {
            HTTPManager.OnQuit();
        }
    }
}
