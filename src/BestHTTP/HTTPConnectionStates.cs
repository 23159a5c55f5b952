namespace BestHTTP
{
    /// <summary>
    /// Per-connection lifecycle; Closed is the final state.
    /// </summary>
    internal enum HTTPConnectionStates
    {
        /// <summary>
        /// Initial internal state of the request.
        /// </summary>
        Initial,

        /// <summary>
        /// Sending data to the server or waiting for response.
        /// </summary>
        Processing,

        Redirected,

        Upgraded,

        WaitForProtocolShutdown,

        WaitForRecycle,

        Free,

        /// <summary>
        /// Processing is done and the response is successfully retrieved or an error is logged.
        /// </summary>
        Closed
    }
}
