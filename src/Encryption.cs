using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Signs requests to the analytics service: an HMAC-SHA256 over the request's verb, host, path,
/// transaction ID, a timestamp and a hash of its body. The server computes the same from the
/// request's headers and body, so the headers must carry the timestamp and transaction ID used
/// here.
/// </summary>
public static class Encryption
{
    /// <summary>
    /// What a signature covers: the body, the verb ("post"), the host and the path with its query,
    /// and the transaction ID sent in the Api-Transaction header.
    /// </summary>
    public struct RequestInfo
    {
        public byte[] m_Data;
        public string m_HttpVerb;
        public string m_UriHost;
        public string m_UriPath;
        public string m_TransactionID;
    }

    // The signing key of the stand-in server (stubs/GameServer), not of any real service.
    private const string SigningKey = "stand-in-game-server-signing-key";

    /// <summary>
    /// A new ID for each request: 32 lowercase hex characters.
    /// </summary>
    public static string GenerateTransactionID()
    {
        return Guid.NewGuid().ToString("N");
    }

    /// <summary>
    /// signature is the Base64 HMAC-SHA256 of the lines verb, host, path, transaction ID,
    /// timestamp and body hash (lowercase hex SHA-256 of the body); timestamp is the time of
    /// signing in whole seconds since 1970 UTC.
    /// </summary>
    public static void GetRequestSignature(RequestInfo request, out string signature, out string timestamp)
    {
        timestamp = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString();

        string bodyHash;
        using (SHA256 sha = SHA256.Create())
        {
            bodyHash = ToHex(sha.ComputeHash(request.m_Data ?? new byte[0]));
        }

        string canonical = request.m_HttpVerb.ToUpperInvariant() + "\n" +
                           request.m_UriHost.ToLowerInvariant() + "\n" +
                           request.m_UriPath + "\n" +
                           request.m_TransactionID + "\n" +
                           timestamp + "\n" +
                           bodyHash;

        using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(SigningKey)))
        {
            signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(canonical)));
        }
    }

    private static string ToHex(byte[] data)
    {
        StringBuilder builder = new StringBuilder(data.Length * 2);
        foreach (byte b in data)
        {
            builder.Append(b.ToString("x2"));
        }
        return builder.ToString();
    }
}
