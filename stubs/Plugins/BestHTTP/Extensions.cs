// Stands in for BestHTTP's BestHTTP.Extensions namespace, which src/BestHTTP's Deflate.cs and
// IWebSocketFrameWriter.cs import without using anything from it. It holds the one helper this
// stand-in uses: reading a reply's stream to its end.
using System.IO;

namespace BestHTTP.Extensions
{
    public static class StreamExtensions
    {
        public static byte[] ReadAll(this Stream stream)
        {
            using (MemoryStream all = new MemoryStream())
            {
                stream.CopyTo(all);
                return all.ToArray();
            }
        }
    }
}
