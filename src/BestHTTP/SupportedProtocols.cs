/*
 * Separates plain HTTP handling from WebSocket handling inside the library.
 */
namespace BestHTTP
{
    internal enum SupportedProtocols
    {
        HTTP,
        WebSocket
    }
}
