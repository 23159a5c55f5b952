// Stands in for the Facebook SDK's FB: the sign-in service, which is not rebuilt here. It
// initialises, and every login answers cancelled, so the player is never logged in; the calls
// that need a logged-in player (Graph API, feed) answer "not logged in". Answers come at once.
using System;
using UnityEngine;

public static class FB
{
    private const string NotLoggedIn = "Not logged in to Facebook";
    private static Action<bool> s_OnHideUnity;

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
    /// The login dialog covers the game and is closed without logging in.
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
        callback(new FBResult { Cancelled = true, Text = "{\"cancelled\":true}" });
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
        callback(new FBResult { Error = NotLoggedIn });
    }

    /// <summary>
    /// Posts a link, with its title and text, to the player's feed: needs a logged-in player.
    /// </summary>
    public static void Feed(string link, string linkName, string linkDescription, Action<FBResult> callback)
    {
        callback(new FBResult { Error = NotLoggedIn });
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
