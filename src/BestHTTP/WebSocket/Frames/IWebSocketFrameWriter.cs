/*
 * The frame type values are the WebSocket opcodes, and a frame writer reports its type and returns
 * its encoded bytes from Get.
 */
using System;

using BestHTTP.Extensions;

namespace BestHTTP.WebSocket.Frames
{
    public enum WebSocketFrameTypes : byte
    {
        Continuation = 0,
        Text = 1,
        Binary = 2,
        ConnectionClose = 8,
        Ping = 9,
        Pong = 10
    }

    public interface IWebSocketFrameWriter
    {
        WebSocketFrameTypes Type { get; }
        byte[] Get();
    }
}
