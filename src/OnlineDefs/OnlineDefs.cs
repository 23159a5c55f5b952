using LitJson;

namespace OnlineDefs
{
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
