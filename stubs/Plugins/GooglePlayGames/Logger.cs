// Stands in for Google Play Games' GooglePlayGames.OurUtils namespace (imported by
// src/GooglePlayGames/BasicApi/BufferEncrypter.cs): the plugin's log, which PlayGamesPlatform
// writes to.
namespace GooglePlayGames.OurUtils
{
    public static class Logger
    {
        public static void Info(string message)
        {
            UnityEngine.Debug.Log("[Play Games] " + message);
        }
    }
}
