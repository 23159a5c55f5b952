// Stands in for BestHTTP's HTTPResponse: the status code and the body of a server's reply.
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        public int StatusCode { get; private set; }
        public string DataAsText { get; private set; }

        internal HTTPResponse(int statusCode, byte[] data)
        {
            StatusCode = statusCode;
            DataAsText = Encoding.UTF8.GetString(data);
        }
    }
}
