using UnityEngine;

/// <summary>
/// Keeps track of the current game session time for analytics
/// </summary>
public class SessionMan : MonoBehaviour
{

    private static SessionMan m_Instance = null;

    public static SessionMan Instance
    {
        get
        {
            return m_Instance;
        }
    }

    float sessionStartTime;

    float sessionPauseTime;

    void Awake()
    {
        // Only the first instance reports the previous session and the launch. Later duplicates
        // are destroyed before reaching that code.
        if (m_Instance == null)
        {
            m_Instance = this;
            // Flag as persistent so this object isn't removed when a new level is loaded.
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // Ensure that this singleton is unique.
            Destroy(gameObject);
            return;
        }
        // A length saved at the last pause, before the app was killed, is reported here on the
        // next launch.
        RegisterSessionTime();
        AnalyticsHelper.RegisterGameLaunched(false);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        Log.DebugOut("SessionMan::OnApplicationPause(" + pauseStatus + ")");
        if (pauseStatus)
        {//paused

            // store session pause time
            sessionPauseTime = Time.realtimeSinceStartup;

            //store current session time
            float sessionTime = Time.realtimeSinceStartup - sessionStartTime;
            // Saved now because the app may be killed in the background. -1 means there is nothing
            // to report.
            SaveData.SetInt("SessionTime", (int)sessionTime);
            Log.DebugOut("SessionMan::OnApplicationPause - SaveData SessionTime = " + SaveData.GetInt("SessionTime"));


        }
        else
        {//unpaused

            float timePaused = Time.realtimeSinceStartup - sessionPauseTime;
            Log.DebugOut("SessionMan::OnApplicationPause - time paused = " + timePaused);
            // A pause of 60 seconds or more ends the session. The length saved at pause is
            // reported before the start time is reset.
            if (timePaused >= 60)// 60 seconds pause in game load a new session
            {
                //start new session - trigger sessions
                EventMan.OnNewSessionStarted();
                //prepeare for new session
                RegisterSessionTime();
                AnalyticsHelper.RegisterGameLaunched(false);
                sessionStartTime = Time.realtimeSinceStartup;
            }
            else
            {//delete session time 
                // in case the application is killed while in background this flag will be left in our current session length
                SaveData.SetInt("SessionTime", -1);
            }
        }
    }


    /// <summary>
    /// Registers session time from last session
    /// </summary>
    void RegisterSessionTime()
    {
        int lastSessionTime = SaveData.GetInt("SessionTime");
        // Zero counts as a valid length. Clearing before reporting means each value is sent only
        // once.
        if (lastSessionTime >= 0)
        {
            Log.DebugOut("SessionMan::RegisterSessionTime - lastSessionTime = " + lastSessionTime);
            //Clear session time for next session - otherwise we might send analytics events twice
            SaveData.SetInt("SessionTime", -1);
            AnalyticsHelper.RegisterLastSessionTime(lastSessionTime);//analytics record from save data
        }
    }

}
