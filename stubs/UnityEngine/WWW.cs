// Stand-in for the engine's WWW: a web request run on its own thread over HttpWebRequest. A
// coroutine that yields it waits until the request is done. With post data it is a POST.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace UnityEngine
{
    public sealed class WWW : YieldInstruction
    {
        private volatile bool m_Done;
        private string m_Error;

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            Thread thread = new Thread(() => Run(url, postData, headers));
            thread.IsBackground = true;
            thread.Start();
        }

        // Null or empty when the request succeeded; otherwise the failure, or the reply's status
        // line when the server answered with an error.
        public string error
        {
            get { return m_Done ? m_Error : null; }
        }

        internal override bool KeepWaiting
        {
            get { return !m_Done; }
        }

        private void Run(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = postData != null ? "POST" : "GET";
                if (postData != null)
                    request.ContentType = "application/x-www-form-urlencoded";
                if (headers != null)
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                            request.ContentType = h.Value;
                        else if (string.Equals(h.Key, "User-Agent", StringComparison.OrdinalIgnoreCase))
                            request.UserAgent = h.Value;
                        else
                            request.Headers[h.Key] = h.Value;
                    }
                if (postData != null)
                    using (Stream body = request.GetRequestStream())
                        body.Write(postData, 0, postData.Length);
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                    stream.CopyTo(Stream.Null);
            }
            catch (WebException e)
            {
                HttpWebResponse response = e.Response as HttpWebResponse;
                m_Error = response != null ? (int)response.StatusCode + " " + response.StatusDescription : e.Message;
                if (response != null)
                    response.Close();
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            m_Done = true;
        }
    }
}
