using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class GameCenterMan : MonoBehaviour {

    void Awake()
    {
        if( m_Instance == null )
        {
            m_Instance = this;
            m_Instance.Initialise();

            DontDestroyOnLoad( this.gameObject );
        }
        else
        {
            Destroy( this.gameObject );
            return;
        }

#if UNITY_ANDROID
        PlayGamesPlatform.Activate();
#endif
    }

    void Start()
    {
        Social.localUser.Authenticate( HandleAuthentication );
    }

    public void Initialise()
    {
    }

    public void ReAuthenticate()
    {
        Social.localUser.Authenticate( HandleAuthentication );
    }

    public bool IsPlayerAuthenticated()
    {
        return Social.localUser.authenticated;
    }

    public string GetUsername()
    {
        if( IsPlayerAuthenticated() )
        {
            return Social.localUser.userName;
        }
        return string.Empty;
    }

    public string GetUserID()
    {
        if( IsPlayerAuthenticated() )
        {
            return Social.localUser.id;
        }
        return string.Empty;
    }

    public static void ShowAchievements()
    {
        Social.ShowAchievementsUI();
    }

    void HandleAuthentication( bool bSuccess )
    {
        if( bSuccess )
        {
            Log.DebugOut( "GameCenterMan:: Authenticated successfuly. UserId=" + GetUserID() );
        }
        else
        {
            Log.DebugOut( "GameCenterMan:: Failed to authenticate." );
        }

        if( AchievementsMan.Instance )
        {
            AchievementsMan.Instance.Initialise();
        }
    }

    static GameCenterMan m_Instance = null;

    public static GameCenterMan Instance
    {
        get
        {
            return m_Instance;
        }
    }
}
