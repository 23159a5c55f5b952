using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The Facebook side of the player's account: starts the SDK, logs in and fills the player's
/// profile (the Facebook id and name) and friends from the Graph API, fetches pictures and shares
/// to the player's feed. Graph calls run as request helpers, polled from Update until complete.
/// </summary>
public class FacebookMan : IExternalAccountMan
{
    private const string LoginScope = "public_profile,user_friends,publish_actions";

    private List<IFacebookRequestHelper> m_Requests = new List<IFacebookRequestHelper>();

    public void Initialise(Action OnInitialised)
    {
        FB.Init(() =>
        {
            Log.DebugOut("FacebookMan:: SDK initialised. Logged in=" + FB.IsLoggedIn, Log.Category.Lorveza);
            OnInitialised();
        },
        isGameShown =>
        {
            if (OnlineAccountMan.instance != null)
            {
                OnlineAccountMan.instance.OnHideUnity(isGameShown);
            }
        });
    }

    public void Update()
    {
        // A helper's answer may start another helper, so the count is read on each pass.
        for (int i = 0; i < m_Requests.Count; ++i)
        {
            m_Requests[i].Update();
        }
        m_Requests.RemoveAll(request => request.IsComplete());
    }

    /// <summary>
    /// On success the profile has the Facebook id and name, the list holds the friends who play,
    /// and the callback gets Success; otherwise BadRequest and the reason.
    /// </summary>
    public void Login(ref OnlineUserProfile profile, ref List<OnlineUserProfile> friends, Action<int, string> callback)
    {
        // Filled in when the Graph API answers, after this call has returned.
        OnlineUserProfile player = profile;
        List<OnlineUserProfile> friendList = friends;

        FB.Login(LoginScope, result =>
        {
            if (!FB.IsLoggedIn)
            {
                callback(OnlineDefs.RequestStatus.BadRequest, result.Cancelled ? "LOGIN_CANCELLED" : result.Error);
                return;
            }
            m_Requests.Add(new GraphRequest("/me?fields=id,name", me =>
            {
                JsonData meData = Parse(me);
                if (meData == null)
                {
                    callback(OnlineDefs.RequestStatus.BadRequest, me.Error);
                    return;
                }
                player.id = (string)meData["id"];
                player.name = (string)meData["name"];
                m_Requests.Add(new GraphRequest("/me/friends?fields=id,name", answer =>
                {
                    friendList.Clear();
                    JsonData friendsData = Parse(answer);
                    if (friendsData != null && friendsData.Keys.Contains("data"))
                    {
                        foreach (JsonData friend in friendsData["data"])
                        {
                            friendList.Add(new OnlineUserProfile((string)friend["id"], (string)friend["name"]));
                        }
                    }
                    callback(OnlineDefs.RequestStatus.Success, answer.Text);
                }));
            }));
        });
    }

    public void Logout()
    {
        FB.Logout();
    }

    public bool IsLoggedIn()
    {
        return FB.IsLoggedIn;
    }

    /// <summary>
    /// The callback gets the picture, or null when Facebook has none to give.
    /// </summary>
    public void GetUserPicture(string id, Action<Texture> callback, int? width = null, int? height = null, string type = null)
    {
        string query = "/" + id + "/picture?type=" + (type ?? "square");
        if (width.HasValue)
        {
            query += "&width=" + width.Value;
        }
        if (height.HasValue)
        {
            query += "&height=" + height.Value;
        }
        m_Requests.Add(new GraphRequest(query, answer => callback(answer.Error == null ? answer.Texture : null)));
    }

    public void Share(ShareMan.ShareInfo shareInfo, Action<int, string> callback)
    {
        FB.Feed(shareInfo.m_Link, shareInfo.m_Title, shareInfo.m_Description, result =>
        {
            if (result.Error == null && !result.Cancelled)
            {
                callback(OnlineDefs.RequestStatus.Success, result.Text);
            }
            else
            {
                callback(OnlineDefs.RequestStatus.BadRequest, result.Cancelled ? "SHARE_CANCELLED" : result.Error);
            }
        });
    }

    public void OnApplicationPause(bool pauseStatus)
    {
        // Back in front: Facebook counts the app's activations.
        if (!pauseStatus && FB.IsInitialized)
        {
            FB.ActivateApp();
        }
    }

    // The answer's JSON object, or null for an error or an answer that is not one.
    private static JsonData Parse(FBResult answer)
    {
        if (answer.Error != null || string.IsNullOrEmpty(answer.Text))
        {
            return null;
        }
        try
        {
            JsonData data = JsonMapper.ToObject(answer.Text);
            return data.IsObject ? data : null;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// One Graph API call: made on the helper's first poll, complete once Facebook has answered.
    /// </summary>
    private class GraphRequest : IFacebookRequestHelper
    {
        private string m_Query;
        private Action<FBResult> m_OnAnswer;
        private bool m_Sent;
        private bool m_Answered;

        public GraphRequest(string query, Action<FBResult> onAnswer)
        {
            m_Query = query;
            m_OnAnswer = onAnswer;
        }

        public bool IsComplete()
        {
            return m_Answered;
        }

        public void Update()
        {
            if (!m_Sent)
            {
                m_Sent = true;
                FB.API(m_Query, answer =>
                {
                    m_Answered = true;
                    m_OnAnswer(answer);
                });
            }
        }
    }
}
