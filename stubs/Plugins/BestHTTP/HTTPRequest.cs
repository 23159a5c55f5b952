// Stands in for BestHTTP's HTTPRequest and its callback: a method, an address, headers and a
// raw body, sent through HTTPManager; the callback gets the response, or null with Exception set
// when no response came (no connection, no such host, a broken reply).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using BestHTTP.Extensions;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        private readonly HTTPMethods m_Method;
        private readonly OnRequestFinishedDelegate m_Callback;
        private readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        private HTTPResponse m_Response;

        internal Uri Uri { get; private set; }
        // The run of the app it was sent in (HTTPManager's count of quits).
        internal int Run { get; set; }
        public byte[] RawData { get; set; }
        public Exception Exception { get; private set; }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            m_Method = methodType;
            m_Callback = callback;
        }

        public void AddHeader(string name, string value)
        {
            m_Headers[name] = value;
        }

        public void Send()
        {
            HTTPManager.SendRequest(this);
        }

        // Worker thread: one exchange with the server. An error status is a response too.
        internal void Process()
        {
            try
            {
                HttpWebRequest web = (HttpWebRequest)WebRequest.Create(Uri);
                web.Method = m_Method.ToString().ToUpperInvariant();
                foreach (KeyValuePair<string, string> header in m_Headers)
                {
                    if (header.Key == "Content-Type")
                    {
                        web.ContentType = header.Value;
                    }
                    else
                    {
                        web.Headers[header.Key] = header.Value;
                    }
                }
                if (RawData != null)
                {
                    using (Stream body = web.GetRequestStream())
                    {
                        body.Write(RawData, 0, RawData.Length);
                    }
                }
                HttpWebResponse reply;
                try
                {
                    reply = (HttpWebResponse)web.GetResponse();
                }
                catch (WebException e) when (e.Response is HttpWebResponse)
                {
                    reply = (HttpWebResponse)e.Response;
                }
                using (reply)
                using (Stream data = reply.GetResponseStream())
                {
                    m_Response = new HTTPResponse((int)reply.StatusCode, data.ReadAll());
                }
            }
            catch (Exception e)
            {
                Exception = e;
                m_Response = null;
            }
        }

        internal void CallCallback()
        {
            if (m_Callback != null)
            {
                m_Callback(this, m_Response);
            }
        }
    }
}
