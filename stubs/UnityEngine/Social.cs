// Stand-in for the engine's Social API, the sign-in to the phone's game service (Play Games),
// which is not rebuilt here. The local user signs in with the account it was given (SetAccount:
// the start's --play-games); without one, sign-in fails and reports are not taken. Signed in,
// achievement progress is kept (the best of each) and the achievements' screen lists it.
using System;
using System.Collections.Generic;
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
        internal string m_Account, m_Name;

        public string userName
        {
            get { return authenticated ? m_Name : string.Empty; }
        }

        public string id
        {
            get { return authenticated ? m_Account : string.Empty; }
        }

        public bool authenticated { get; internal set; }

        // Answers at once: signed in with the account given, or failed without one.
        public void Authenticate(Action<bool> callback)
        {
            authenticated = m_Account != null;
            Debug.Log(authenticated ? "Social: signed in as " + m_Name : "Social: no game service to sign in to");
            if (callback != null)
                callback(authenticated);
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
        private static readonly LocalUser s_LocalUser = new LocalUser();
        private static readonly SortedDictionary<string, double> s_Progress = new SortedDictionary<string, double>();

        public static ILocalUser localUser
        {
            get { return s_LocalUser; }
        }

        /// <summary>
        /// The game service's account that sign-in takes; null signs out and fails sign-ins.
        /// </summary>
        internal static void SetAccount(string id, string name)
        {
            s_LocalUser.m_Account = id;
            s_LocalUser.m_Name = name;
            s_LocalUser.authenticated = false;
            s_Progress.Clear();
        }

        public static void ShowAchievementsUI()
        {
            if (!s_LocalUser.authenticated)
            {
                Debug.Log("Social: no achievements to show, not signed in");
                return;
            }
            Debug.Log("Social: achievements of " + s_LocalUser.m_Name + ": " + s_Progress.Count);
            foreach (KeyValuePair<string, double> achievement in s_Progress)
                Debug.Log("Social:   " + achievement.Key + " " + achievement.Value + "%");
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!s_LocalUser.authenticated)
                Debug.Log("Social: progress " + progress + " on " + achievementID + " not reported, not signed in");
            else
            {
                double best;
                s_Progress.TryGetValue(achievementID, out best);
                s_Progress[achievementID] = Math.Max(best, progress);
                Debug.Log("Social: progress " + progress + " on " + achievementID + " taken");
            }
            if (callback != null)
                callback(s_LocalUser.authenticated);
        }
    }
}
