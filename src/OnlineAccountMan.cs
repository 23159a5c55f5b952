/*
 * Keeps the single persistent login state for the player: after the external account (Facebook)
 * finishes initialising, Update logs in to the game server either through Facebook or with a
 * cleaned device id, chosen by the saved "facebook" flag. Both paths go through
 * ServerMan.LogInToAccount and end in LoginToServerCallback, which sets the logged-in type or
 * schedules a retry that Update picks up. The player profile and friends list are shared with the
 * external account, which fills them by reference during login. Friend progress is fetched from
 * the server at most once per cache interval and matched against the friends list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;
using LitJson;
using System.Text.RegularExpressions;

public class OnlineAccountMan : MonoBehaviour
{
    public delegate void OnlineRequestDelegate(int responseCode = OnlineDefs.RequestStatus.Success,string responseText = null);

    public delegate void ExternalAccountFocus(bool showExternalCanvas);
    /// <summary>
    /// Raised from OnHideUnity with the inverse of isGameShown, so listeners get true when the
    /// external canvas should have focus.
    /// </summary>
    public static event ExternalAccountFocus OnExternalCanvasFocus;

    private enum LoggedInType
    {
        None = 0,
        Init,
        LoggingIn,
        DeviceId,
        FacebookId,
        GoogleId
    };
	/// <summary>
	/// Seconds to wait after a failed server login before Update tries again.
	/// </summary>
	private const float kRetryTime = 10.0f;
    /// <summary>
    /// Seconds the friend progress data stays fresh before GetFriendsProgress asks the server
    /// again.
    /// </summary>
    private const float CacheRefreshInterval = 60.0f;
    private IExternalAccountMan m_externalAccount;
    /// <summary>
    /// Caller's callback for the login in progress; a non-null value also makes LoginToFacebook
    /// refuse a second request until LoginToServerCallback or the Facebook failure path clears it.
    /// </summary>
    private System.Action<int, string> m_requestCallback;
    private List<OnlineUserProfile> m_userFriends = new List<OnlineUserProfile>();
    /// <summary>
    /// Starts with the device id; Awake then replaces it with the saved "account" id when one
    /// exists.
    /// </summary>
    private OnlineUserProfile m_userProfile = new OnlineUserProfile(GetDeviceId(), string.Empty);
    private float m_RetryTimer;
    /// <summary>
    /// Init blocks automatic login in Update until OnInitialised moves the state to None.
    /// </summary>
    private LoggedInType m_LoggedInType = LoggedInType.Init;
    private float m_FriendsCacheExpireTime;
	private string m_DeviceId;

    private static OnlineAccountMan m_instance = null;
    public static OnlineAccountMan instance { get { return m_instance; } }
    public OnlineUserProfile player { get { return m_userProfile; } }
    public List<OnlineUserProfile> friends { get { return m_userFriends; } }
    public int NumFriends { get { return m_userFriends.Count; } }


    private void Awake()
    {
        if (m_instance == null)
        {
            m_instance = this;
            m_DeviceId = GetDeviceId();
			// A saved account id from an earlier login wins over the device id.
			m_userProfile.id = SaveData.GetString("account", m_DeviceId);

            m_externalAccount = new FacebookMan(); // Android/ IOS would override this depenging of platform.
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        m_externalAccount.Initialise(OnInitialised);
    }

    private void OnInitialised()
    {
        m_LoggedInType = LoggedInType.None;
    }

    private void Update()
    {
        // Only starts when the external account is initialised (state None), the directory service
        // has answered, and any retry delay has passed; switching to LoggingIn at once stops later
        // frames from starting a second login.
        if (m_LoggedInType == LoggedInType.None && OnlineDirectoryService.Reachable && Time.realtimeSinceStartup > m_RetryTimer)
        {
            Log.DebugLorveza("OnlineAccountMan:: Logging in. Facebook=" + SaveData.GetInt("facebook", 0) +
                                        "  Facebook logged in=" + m_externalAccount.IsLoggedIn() +
                                        "FB.loggedin=" + FB.IsLoggedIn);
            m_LoggedInType = LoggedInType.LoggingIn;
            if (SaveData.GetInt("facebook", 0) != 0)
            {
                LoginToFacebook();
            }
            else
            {
                LoginUsingDeviceId();
            }
        }
        if (m_externalAccount != null)
        {
            m_externalAccount.Update();
        }
    }

    public void OnApplicationPause(bool pauseStatus)
    {
        if (m_externalAccount != null)
        {
            m_externalAccount.OnApplicationPause(pauseStatus);
        }
    }

    public static bool IsLoggedIn()
    {
        if (instance == null)
        {
            return false;
        }

        // Init, FacebookId and GoogleId defer to the external account, so they count as logged in
        // only while it reports so.
        switch (m_instance.m_LoggedInType)
        {
            case LoggedInType.None:
            case LoggedInType.LoggingIn:
                return false;
            case LoggedInType.DeviceId:
                return true;
            default:
                return instance.m_externalAccount.IsLoggedIn();
        }
    }

    public static bool IsLoggingIn()
    {
        if (instance == null)
        {
            return false;
        }
        return m_instance.m_LoggedInType == LoggedInType.LoggingIn;
    }

    public void LoginToFacebook(System.Action<int, string> callback=null)
    {
        // The guard only sees calls made with a non-null callback, because a null callback leaves
        // m_requestCallback null.
        if (m_requestCallback != null)
        {
            if (callback != null)
            {
                callback(OnlineDefs.RequestStatus.TooManyRequests, "REQUEST_ALREADY_IN_PROGRESS");
            }
            return;
        }

        m_requestCallback = callback;
        if (m_externalAccount is FacebookMan)
        {
            m_externalAccount.Login(ref m_userProfile, ref m_userFriends, LoginToFacebookCallback);
        }
        else if (callback != null)
        {
            callback(OnlineDefs.RequestStatus.BadRequest, "NO_FACEBOOK_MAN");
        }
    }

    public void LoginToFacebookCallback(int responseCode, string responseText)
    {
        if (responseCode == OnlineDefs.RequestStatus.Success)
        {
            Log.DebugOut("Logged into Facebook. response=" + responseText, Log.Category.Lorveza);
            
            // The linked-account analytics event is sent only the first time the "facebook" key is
            // written.
            if (!SaveData.HasKey("facebook"))
            {
                AnalyticsHelper.RegisterFacebookAccountLinked(m_DeviceId);
            }
            
            SaveData.SetInt("facebook", 1);

			Log.DebugOut("(OnlineAcountMan) Facebook name: " + m_userProfile.name, Log.Category.Lorveza);
            Log.DebugOut("(OnlineAcountMan) Num friends: " + m_userFriends.Count, Log.Category.Lorveza);
            foreach( OnlineUserProfile friend in m_userFriends)
            {
                Log.DebugOut("(OnlineAcountMan) Friend : id:" + friend.id + "  name: " + friend.name, Log.Category.Lorveza);
            }

            m_LoggedInType = LoggedInType.LoggingIn;
            string AccountId = m_userProfile.id;
            // The account id is copied before the call so the lambda saves the id the login was
            // made with; the device id is sent alongside it.
            ServerMan.instance.LogInToAccount(AccountId, "facebook", m_DeviceId, (int statusCode, string message, JsonData data) =>
                {
                    if (statusCode == OnlineDefs.RequestStatus.Success)
                    {
                        // registered or logged into an existing account successfully.
                        m_userProfile.id = AccountId;
                        SaveData.SetString("account", m_userProfile.id);
                    }
                    LoginToServerCallback(statusCode, message, data);
                });
        }
        else
        {
            Log.DebugOut("Failed to Log into Facebook. code= " + responseCode + "  response=" + responseText, Log.Category.Lorveza);
            
            // A TooManyRequests failure keeps the saved flag and skips both the popup and the
            // fallback to a device login.
            if(responseCode != OnlineDefs.RequestStatus.TooManyRequests)
            {
                if (MenuScene.Instance != null)
                {
                    MenuScene.Instance.CreateGenericPopup(TextMan.Instance.GetText("FE.Popup.PurchaseFailedTitle"), TextMan.Instance.GetText("FEText.Failed.FacebookError"), GenericPopupScript.PopupStyle.Okay, null, null, GenericPopupScript.CloseFlags.YesButton);
                }
                
                SaveData.SetInt("facebook", 0);

                if (!IsLoggedIn())
                {
                    LoginUsingDeviceId();
                }
            }

            if (m_requestCallback != null)
            {
                m_requestCallback(responseCode, responseText);
            }
            m_requestCallback = null;
        }
    }
	
    private void LoginToServerCallback(int statusCode, string message, JsonData data)
    {
        if (statusCode == OnlineDefs.RequestStatus.Success)
        {
            // The login type follows whichever external account reports being logged in, with the
            // device id as the last choice.
            if (IsLoggedInToFacebook())
            {
                m_LoggedInType = LoggedInType.FacebookId;
            }
            else if (IsLoggedInToGoogle())
            {
                m_LoggedInType = LoggedInType.GoogleId;
            }
            else
            {
                m_LoggedInType = LoggedInType.DeviceId;
            }
        }
        else
        {
            m_LoggedInType = LoggedInType.None;
            // Returning to None with this timer makes Update retry the whole login after
            // kRetryTime seconds.
            m_RetryTimer = Time.realtimeSinceStartup + kRetryTime;
        }

        if (m_requestCallback != null)
        {
            m_requestCallback(statusCode, message);
        }
        m_requestCallback = null;
    }

    public void LogoutFacebook()
    {
		if (m_externalAccount is FacebookMan) 
		{
			m_externalAccount.Logout ();
            // Clears the Facebook data from the profile before the device login replaces its id.
            m_userProfile.name = string.Empty;
            m_userProfile.picture = null;
            m_userFriends.Clear();
			LoginUsingDeviceId();
        }
    }

	public bool IsLoggedInToFacebook()
	{
		if (m_externalAccount is FacebookMan) 
		{
			return m_externalAccount.IsLoggedIn ();
        }
        return false;
    }

    public bool IsLoggedInToGoogle()
    {
        return false;
    }

    public void ShareToFacebook(ShareMan.ShareInfo shareInfo, System.Action<int, string> callback)
    {
        m_externalAccount.Share(shareInfo, callback);

    }
	
	public void LoginUsingDeviceId(System.Action<int, string> callback=null)
	{
		if( string. IsNullOrEmpty(m_DeviceId))
		{
			m_DeviceId = GetDeviceId();
		}

		m_LoggedInType = LoggedInType.LoggingIn;
		// The device login sends no extra device id, unlike the Facebook login which sends the
		// device id as its third argument.
		ServerMan.instance.LogInToAccount(m_DeviceId,"device", null,(int statusCode, string message,JsonData data) =>
		{
			// register or login to an account with the device's unique id
			if(statusCode == OnlineDefs.RequestStatus.Success)
			{
				m_userProfile.id = m_DeviceId;
				m_userProfile.name = string.Empty;
				m_userProfile.picture = null;
            	m_userFriends.Clear();
				SaveData.SetString("account", m_userProfile.id);
			}
            LoginToServerCallback(statusCode, message, data);
            // The caller's callback runs after LoginToServerCallback, so it already sees the
            // updated login state.
            if( callback != null)
            {
                callback(statusCode, message);
            }
        });
    }
	
	public void GetFriendsProgress(int levelNumber, System.Action<List<string>> callback)
	{
		// The expiry is pushed forward before the request, so calls made while the request is in
		// flight use the current friends data instead of sending another request.
		if(Time.realtimeSinceStartup > m_FriendsCacheExpireTime)
		{
            m_FriendsCacheExpireTime = Time.realtimeSinceStartup + CacheRefreshInterval;
            ServerMan.instance.GetFriendsProgress((int status, string message, JsonData data) =>
            {
				if(status != OnlineDefs.RequestStatus.Success)
                {
                    // Resetting the expiry to zero makes the next call ask the server again.
                    m_FriendsCacheExpireTime = 0;
                    callback(null);
                }
                else
                {
                    OnRecievedFriendsProgressData(data);
                    m_FriendsCacheExpireTime = Time.realtimeSinceStartup + CacheRefreshInterval;
                    // Calling itself again now takes the cached branch because the expiry was just
                    // moved into the future, so the filtering code below serves both paths.
                    GetFriendsProgress(levelNumber, callback);
                }
            });
		}
		else
		{
			// Stays null when no friend is on that level, so callers get null both for no match
			// and for a failed request.
			List<string> returnList = null;
			foreach(OnlineUserProfile user in m_userFriends)
			{
                if (user.FurthestProgress == levelNumber)
                {
					if( returnList == null)
					{
                        returnList = new List<string>();
					}
					returnList.Add( user.id);
				}
			}
			callback(returnList);
		}
	}

	public List<string> GetFriendIds()
	{
		List<string> ids = new List<string>();
		for(int index=0;index< m_userFriends.Count;index++)
		{
			ids.Add (m_userFriends[index].id );
		}
		return ids;
	}
	
	// return a comma seperated list of friend ids.
	public void GetFriendIds(out string ids)
	{
		// Each id is followed by a comma, so ids "a" and "b" give "a,b,".
		ids = string.Empty;
		for(int index=0;index< m_userFriends.Count;index++)
		{
			ids +=  m_userFriends[index].id + ",";
		}
	}

	public OnlineUserProfile GetFriend(string id)
	{
		foreach (OnlineUserProfile user in m_userFriends)
		{
			if(user.id == id)
			{
				return user;
			}
		}
		return null;
	}
	
	public bool IsFriendOrMe(string id)
	{
		// "me" is accepted as an alias for the player's own id, as in GetUserPicture and GetUser.
		if(id == "me" || id == m_userProfile.id)
		{
			return true;
		}

		foreach (OnlineUserProfile user in m_userFriends)
		{
			if(user.id == id)
			{
				return true;
			}
		}
		return false;
	}
	
	public void GetUserPicture(string id, System.Action<Texture> callback)
	{
        Log.DebugLorveza("OnlineAccountMan::GetUserPicture " + id);
		if(id == "me" || id == m_userProfile.id)
		{
            if (m_userProfile.picture == null)
            {
                Log.DebugLorveza("OnlineAccountMan::Get friend picture. 'ME' picture requested. Picture is NULL  " + id);
            }
            else
            {
                Log.DebugLorveza("OnlineAccountMan::Get friend picture. 'ME' picture requested  Picture is NOT NULL  " + id);
            }
			// A cached picture is returned at once; otherwise the external account downloads it
			// and the result is passed to the callback without being stored by this method.
			if(m_userProfile.picture != null)
			{
				callback(m_userProfile.picture);
			}
			else 
			{
                Log.DebugLorveza("OnlineAccountMan::Downloading ME picture...  " + id);
				m_externalAccount.GetUserPicture(id, (Texture result) => {
                    Log.DebugLorveza("OnlineAccountMan::Downloaded ME picture  " + id);
                    callback(result);
                });
			}
		}
		else
		{
			OnlineUserProfile friend = GetFriend(id);
			// An id that is neither the player nor a known friend gets a null picture.
			if( friend == null)
			{
				callback(null);
			}
			else if(friend.picture != null )
			{
                Log.DebugLorveza("OnlineAccountMan::Get friend picture. Already loaded  " + id);
				callback(friend.picture);
			}
			else
			{
                Log.DebugLorveza("OnlineAccountMan::Get friend picture. Downloading...  " + id);
                m_externalAccount.GetUserPicture(id, (Texture result) => {
                    Log.DebugLorveza("OnlineAccountMan::Downloaded friend picture  " + id);
                    callback(result);
                });
			}
		}
	}
	
	public OnlineUserProfile GetUser(string id)
	{
		if(id == "me" || id == m_userProfile.id)
		{
			return m_userProfile;
		}
		foreach (OnlineUserProfile user in m_userFriends)
		{
			if(user.id == id)
			{
				return user;
			}
		}
		return null;
	}
    
    public void OnHideUnity(bool isGameShown)
    {         
        if (OnExternalCanvasFocus != null)
        {
            OnExternalCanvasFocus(!isGameShown);
        }
    }
    
    public void OnRecievedFriendsProgressData(JsonData data)
    {
        if (data == null || !data.IsObject || data.Keys == null || !data.Keys.Contains("progress"))
        {
            // No results - it's possible we just don't have any online friends yet!
            return;
        }
        JsonData progress = data["progress"];
        if (progress == null || !progress.IsObject || progress.Keys == null)
        {
            return;
        }
        // Only keys that match a known friend update anything; other ids are ignored.
        foreach (string userid in progress.Keys)
        {
            int userProg = -1;
            JsonData jData = progress[userid];
            if (jData != null) // Stored progress is one more than the level
            {
                if (jData.IsInt)
                {
                    userProg = (int)jData;
                }
                else if (jData.IsString)
                {
                    if (!Int32.TryParse((string)jData, out userProg))
                    {
                        userProg = -1;
                    }
                }
                else if (jData.IsDouble)
                {
                    userProg = (int)((double)jData);
                }
                // With the stored value being one more than the level, a stored 5 becomes level 4,
                // and a stored 0 becomes -1, which is not applied.
                userProg--;
            }
            if (userProg != -1)
            {
                OnlineUserProfile user = GetFriend(userid);
                if (user != null)
                {
                    user.FurthestProgress = userProg;
                }
            }
        }
        // Fresh data restarts the cache window that GetFriendsProgress checks.
        m_FriendsCacheExpireTime = Time.realtimeSinceStartup + CacheRefreshInterval;
    }

	private static string GetDeviceId()
	{
		// Lowercases and removes every character that is not a letter or digit, so "AB-12" becomes
		// "ab12".
		string key =  SystemInfo.deviceUniqueIdentifier.ToLower();
		// now strip out non alpha numerics - safer for file names etc
		System.Text.RegularExpressions.Regex rgx = new Regex("[^a-zA-Z0-9]");
		key = rgx.Replace(key, "");
		return key;
	}
}
