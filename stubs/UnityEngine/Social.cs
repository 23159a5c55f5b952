// Stand-in for the engine's Social API: no game service here, so the local user never signs in
// and reports are not taken.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    internal sealed class LocalUser : ILocalUser
    {
        public string userName
        {
            get { return string.Empty; }
        }

        public string id
        {
            get { return string.Empty; }
        }

        public bool authenticated
        {
            get { return false; }
        }

        // Answers at once that sign-in failed.
        public void Authenticate(Action<bool> callback)
        {
            Debug.Log("Social: no game service to sign in to");
            if (callback != null)
                callback(false);
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    // Only the namespace is imported; the platform is never used here.
    public sealed class GameCenterPlatform
    {
        private GameCenterPlatform()
        {
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static readonly ILocalUser s_LocalUser = new LocalUser();

        public static ILocalUser localUser
        {
            get { return s_LocalUser; }
        }

        public static void ShowAchievementsUI()
        {
            Debug.Log("Social: no achievements to show, not signed in");
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Social: progress " + progress + " on " + achievementID + " not reported, not signed in");
            if (callback != null)
                callback(false);
        }
    }
}
