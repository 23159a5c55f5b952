using LitJson;

namespace OnlineDefs
{
    /// <summary>
    /// Called when a server request finishes: the status code (see RequestStatus), the reply's
    /// text or an error text, and the reply's body parsed as JSON (null when there is none).
    /// </summary>
    public delegate void OnlineRequestCallback(int statusCode, string message, JsonData data);

    /// <summary>
    /// One request queue per type; ServerMan indexes its queues with these values.
    /// </summary>
    public enum RequestType
    {
        General = 0,
        Progress = 1,
        Rewards = 2
    }

    /// <summary>
    /// How the server merges a saved value with the one it already holds.
    /// </summary>
    public enum ValueMergeBehaviour
    {
        Replace,
        KeepHigh,
        KeepLow
    }

    /// <summary>
    /// The status codes follow HTTP. Callers compare ResponseCode against these values.
    /// </summary>
    public class RequestStatus
    {
        public const int Success = 200;
        public const int BadRequest = 400;
        public const int Forbidden = 403;
        public const int NotFound = 404;
        public const int TooManyRequests = 429;
        public const int ServerError = 500;
        /// <summary>
        /// 503 and 500 are the codes the request queue treats as retryable.
        /// </summary>
        public const int RetryLater = 503;
    }

    public class ServerResponse
    {
        public const string OutOfDateClient = "OUT_OF_DATE_CLIENT";
    }
}
