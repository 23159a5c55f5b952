// Stands in for the Facebook SDK's FB: the sign-in service, which is not rebuilt here. It
// initialises; a login signs in the account it was given (SetAccount: the start's --facebook, or
// a test), and without one it answers cancelled, as a player who closes the dialog. The calls that
// need a logged-in player (Graph API, feed) answer "not logged in" until then; logged in, the
// Graph API answers with that account, its friends and blank pictures, and posts to the feed are
// taken. Answers come at once.
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public static class FB
{
    private const string NotLoggedIn = "Not logged in to Facebook";
    private static Action<bool> s_OnHideUnity;
    private static string s_UserId, s_UserName;
    private static Dictionary<string, string> s_Friends;

    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }

    /// <summary>
    /// onHideUnity(false) is called when Facebook's own screens cover the game, (true) when they
    /// close.
    /// </summary>
    public static void Init(Action onInitComplete, Action<bool> onHideUnity)
    {
        s_OnHideUnity = onHideUnity;
        IsInitialized = true;
        onInitComplete();
    }

    /// <summary>
    /// The account that a login signs in, with its friends who play (id to name); a null id
    /// restores the cancelled logins and logs out.
    /// </summary>
    public static void SetAccount(string id, string name, Dictionary<string, string> friends)
    {
        s_UserId = id;
        s_UserName = name;
        s_Friends = friends;
        if (id == null)
            IsLoggedIn = false;
    }

    /// <summary>
    /// The login dialog covers the game and signs in the account it was given, or is closed
    /// without logging in.
    /// </summary>
    public static void Login(string scope, Action<FBResult> callback)
    {
        if (!IsInitialized)
        {
            callback(new FBResult { Error = "FB.Init has not been called" });
            return;
        }
        if (s_OnHideUnity != null)
        {
            s_OnHideUnity(false);
            s_OnHideUnity(true);
        }
        if (s_UserId == null)
        {
            callback(new FBResult { Cancelled = true, Text = "{\"cancelled\":true}" });
            return;
        }
        IsLoggedIn = true;
        callback(new FBResult { Text = "{\"user_id\":\"" + s_UserId + "\"}" });
    }

    public static void Logout()
    {
        IsLoggedIn = false;
    }

    /// <summary>
    /// A Graph API call, such as "/me?fields=id,name" or "/{id}/picture": needs a logged-in player.
    /// </summary>
    public static void API(string query, Action<FBResult> callback)
    {
        if (!IsLoggedIn)
        {
            callback(new FBResult { Error = NotLoggedIn });
        }
        else if (query.StartsWith("/me?"))
        {
            callback(new FBResult { Text = JsonMapper.ToJson(new Dictionary<string, string> { { "id", s_UserId }, { "name", s_UserName } }) });
        }
        else if (query.StartsWith("/me/friends?"))
        {
            List<Dictionary<string, string>> data = new List<Dictionary<string, string>>();
            foreach (KeyValuePair<string, string> friend in s_Friends ?? new Dictionary<string, string>())
                data.Add(new Dictionary<string, string> { { "id", friend.Key }, { "name", friend.Value } });
            callback(new FBResult { Text = JsonMapper.ToJson(new Dictionary<string, object> { { "data", data } }) });
        }
        else if (query.Contains("/picture"))
        {
            callback(new FBResult { Texture = new Texture2D() });
        }
        else
        {
            callback(new FBResult { Error = "Unknown query " + query });
        }
    }

    /// <summary>
    /// Posts a link, with its title and text, to the player's feed: needs a logged-in player.
    /// </summary>
    public static void Feed(string link, string linkName, string linkDescription, Action<FBResult> callback)
    {
        if (!IsLoggedIn)
        {
            callback(new FBResult { Error = NotLoggedIn });
            return;
        }
        Debug.Log("FB: posted to the feed: " + linkName + " - " + linkDescription);
        callback(new FBResult { Text = "{\"id\":\"" + s_UserId + "_post\"}" });
    }

    /// <summary>
    /// Tells Facebook the app has come to the front; the stand-in notes it in the log.
    /// </summary>
    public static void ActivateApp()
    {
        Debug.Log("FB: app activated");
    }
}

/// <summary>
/// The answer to an FB call: its text (JSON), or an error, or that the player cancelled; Texture
/// holds a picture the Graph API sent.
/// </summary>
public class FBResult
{
    public string Text;
    public string Error;
    public bool Cancelled;
    public Texture Texture;
}
