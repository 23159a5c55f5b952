using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using BestHTTP;

#if UNITY_5_3
    using UnityEngine.SceneManagement;
#endif

// This class is only meant to give a slightly higher-level interface for calling OnlineDirectoryService functions
public class ServerMan : MonoBehaviour
{
    private static ServerMan                m_instance;
    
    public static bool NewAppVersionAvailable = false;

    private const float                     m_PopupGracePeriod = 0.1f;
    private const float                     m_MinPopupDisplayTime = 3.0f;
    private const float                     m_MaxServerSyncTime = 120.0f;

    public static event Action              m_LoggedInEvent;

    public static event Action<JsonData>    m_BalanceReceivedEvent;
    public static event Action<JsonData>    m_InventoryReceivedEvent;
    public static event OnlineDefs.OnlineRequestCallback m_AppConfigReceivedEvent;

    public static event Action              m_ScoresReceivedEvent;

    public static event Action<JsonData>    m_PlayerProgressReceivedEvent;

    public static event Action<JsonData>    m_SaveDataReceivedEvent;
    public static event Action<JsonData>    m_LeaderboardReceivedEvent;

    private enum SyncingState
    {
        None,
        LoggingIn,
        Pending,
        InProgress,
        PostSync,
        Done
    }

    private SyncingState m_SyncingDataState = SyncingState.None;
    private float   m_SyncTimer = 0.0f;
    private bool    m_LoggingIn = false;
    private bool    m_SeenLoginFailedMsg = false;
        
    private int     m_PopupId = -1;
    
    private HTTPRequestQueue[] m_RequestQueue = new HTTPRequestQueue[3];
    private Queue< T17HTTPRequest > m_PendingLoginRequests = new Queue< T17HTTPRequest >();

    private bool m_FirstLogin = true;
    
    public static ServerMan instance
    { get { return m_instance; } }
        
    // ------------------------------------------------------------------------    
    // Unity functions
    // ------------------------------------------------------------------------    
    private void Awake()
    {
        if( m_instance == null )
        {
            m_instance = this;
            DontDestroyOnLoad( gameObject );
            EventMan.m_NewSessionStartedEvent += OnBeginSyncServerData;
            EventMan.m_GameEvent += OnGameEvent;
            NewAppVersionAvailable = false;
            m_LoggingIn = false;
            for( int i=0; i<3; ++i )
            {
                m_RequestQueue[i] = new HTTPRequestQueue((OnlineDefs.RequestType)i);
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        Log.DebugOut( "<b>Hi programmers - don't forget to use <color=brown>coloured</color> logs!</b>\n" +
                      "E.g. \"Log.DebugOut( \"Hello World!\" , Log.Category.Lorveza )\"\n\n" );
        foreach(HTTPRequestQueue rq in m_RequestQueue){
            rq.Deserialize();
        }
    }
    
    private void Update()
    {
        if( m_PendingLoginRequests.Count > 0 && !m_LoggingIn && !IsSyncingServerData() )
        {
            T17HTTPRequest r = m_PendingLoginRequests.Dequeue();
            m_LoggingIn = true;
            r.Send(resend:true);
        }

        foreach(HTTPRequestQueue rq in m_RequestQueue){
            rq.Update();
        }
        
        UpdateSyncingServerData();
    }
    
    public void OnDestroy()
    {
        if( m_instance == this )
        {
            EventMan.m_NewSessionStartedEvent -= OnBeginSyncServerData; 
            EventMan.m_GameEvent -= OnGameEvent;
        }
    }
    
    // ------------------------------------------------------------------------
    // Login
    public void LogInToAccount(string accountId, string accountIdType, string deviceId, OnlineDefs.OnlineRequestCallback completionCallback)
    {
        Log.DebugLorveza("LogInToAccount "+accountId+"   m_LoggingIn="+m_LoggingIn+"  IsSyncingServerData="+IsSyncingServerData()+ "  m_SyncingDataState="+m_SyncingDataState);
        if( m_FirstLogin == false && m_PopupId == -1 && !IsSyncingServerData() )
        {
            m_SyncTimer = Time.realtimeSinceStartup + m_PopupGracePeriod;
            m_SyncingDataState = SyncingState.LoggingIn;
        }
        
        T17HTTPRequest r = new T17HTTPRequest(HTTPMethods.Put, OnlineDirectoryService.GameURL, "/mobile/account/" + accountId,
            delegate(int statusCode, string message, JsonData data)
            {
                if(completionCallback != null){
                    completionCallback(statusCode, message, data);
                }

                // Inform other systems that we're logged in
                if( m_LoggedInEvent != null && statusCode == OnlineDefs.RequestStatus.Success )
                    m_LoggedInEvent();

                if (statusCode == OnlineDefs.RequestStatus.Success)
                {
                    m_SeenLoginFailedMsg = false;
                    m_FirstLogin = false;
                    OnBeginSyncServerData();
                    // Without the directory or the login at this point no sync begins, and this
                    // login is over all the same.
                    if( !IsSyncingServerData() )
                    {
                        m_LoggingIn = false;
                        m_SyncingDataState = SyncingState.Done;
                    }
                }
                else
                {
                    // Spit out a generic purchase error
                    if( !m_SeenLoginFailedMsg && MenuScene.Instance != null )
                    {
                        MenuScene.Instance.CreateGenericPopup(
                            TextMan.Instance.GetText("FE.Popup.PurchaseFailedTitle"),
                            TextMan.Instance.GetText("FE.Popup.PurchaseFailed.Generic"),
                            GenericPopupScript.PopupStyle.Okay);                    
                        m_SeenLoginFailedMsg = true;
                    }
                    m_LoggingIn = false;
                    m_SyncingDataState = SyncingState.Done;
                }
            }
        );

        List<string> friendIds = OnlineAccountMan.instance.GetFriendIds();
        double timeZone = System.Math.Round((DateTime.Now - DateTime.UtcNow).TotalHours);
        r.AddPayloadParameter( "type", accountIdType );
        r.AddPayloadParameter( "friends", friendIds);
        r.AddPayloadParameter( "timezone", timeZone );
        r.AddPayloadParameter( "language", Application.systemLanguage.ToString() );
        r.AddPayloadParameter( "notifications", NotificationMan.instance.AreRemoteNotificationsEnabled() );

        if( string.IsNullOrEmpty(deviceId) == false )
        {
            r.AddPayloadParameter( "device_id", deviceId );
        }
        
        OnlineUserProfile player = OnlineAccountMan.instance.player;
        if( player != null && string.IsNullOrEmpty(player.name) == false )
        {
            r.AddPayloadParameter( "name", player.name );
        }

        if( m_LoggingIn || IsSyncingServerData() )
        {
            m_PendingLoginRequests.Enqueue(r);
        }
        else
        {
            m_LoggingIn = true;
            r.Send(resend:true);
        }
    }
    
    // ------------------------------------------------------------------------
    // Score

    public void GetAllScores(OnlineDefs.OnlineRequestCallback completionCallback)
    {
        GetScores(-1, completionCallback);
    }

    public void GetScores(int levelNumber, OnlineDefs.OnlineRequestCallback completionCallback)
    {
        if( CanSendRequest( completionCallback ) )
        {
            string urlServerCall = "/mobile/score/" + OnlineAccountMan.instance.player.id + "?friends=1";
            if( levelNumber != -1 )
            {
                urlServerCall += "&levels=" + (levelNumber+1);
            }

            T17HTTPRequest r = new T17HTTPRequest(HTTPMethods.Get, OnlineDirectoryService.GameURL, urlServerCall,
                delegate(int statusCode, string message, JsonData data)
                {
                    if (statusCode == OnlineDefs.RequestStatus.Success)
                    {
                        // If we got a valid response back then parse and cache it.
                        if( m_ScoresReceivedEvent != null )
                        {
                            m_ScoresReceivedEvent();
                        }
                    }
                    if(completionCallback != null){
                        completionCallback(statusCode, message, data);
                    }
                }
            );
            r.Send(resend:true);
        }
    }

    public void HasBeatenFriend(int levelNumber, int score, OnlineDefs.OnlineRequestCallback completionCallback)
    {
        if ( CanSendRequest( completionCallback ) )
        {
            string serverCall = "/mobile/scorebeat/" + OnlineAccountMan.instance.player.id + "?level=" + (levelNumber + 1).ToString() + "&score=" + score.ToString();
            T17HTTPRequest r = new T17HTTPRequest(HTTPMethods.Get, OnlineDirectoryService.GameURL, serverCall, completionCallback);
            r.Send(resend:true);
        }
    }
    
    // ------------------------------------------------------------------------
    // Leaderboard
    
    public void GetAllLeaderboards(OnlineDefs.OnlineRequestCallback completionCallback)
    {
        int highestLevelAvailable = PlayerProgressMan.Instance.GetHighestLevelAvailable();
        string levelString = string.Empty;
        for( int i=0; i<=highestLevelAvailable; ++i )
        {
            levelString += string.Format("{0},", (i+1) );
        }
        GetLeaderboard( levelString, completionCallback );
    }
    
    public void GetLeaderboard(int levelNumber, OnlineDefs.OnlineRequestCallback completionCallback)
    {
        GetLeaderboard( (levelNumber+1).ToString(), completionCallback );
    }
    
    public void GetLeaderboard(string levels, OnlineDefs.OnlineRequestCallback completionCallback)
    {
        if( CanSendRequest( completionCallback ) )
        {
            string urlServerCall = "/mobile/leaderboard/" + OnlineAccountMan.instance.player.id + "?filter=campaign";
            
            if ( !string.IsNullOrEmpty(levels) )
            {
                urlServerCall += "&levels=" + levels;
            }

            T17HTTPRequest r = new T17HTTPRequest(HTTPMethods.Get, OnlineDirectoryService.GameURL, urlServerCall, completionCallback);
            r.Send(resend:true);
        }        
    }

    public void GetFriendsProgress(OnlineDefs.OnlineRequestCallback completionCallback)
    {
        if( CanSendRequest( completionCallback ) )
        {
            string urlServerCall = "/mobile/leaderboard/" + OnlineAccountMan.instance.player.id + "?filter=progress";
        
            T17HTTPRequest r = new T17HTTPRequest(HTTPMethods.Get, OnlineDirectoryService.GameURL, urlServerCall, completionCallback);
            r.Send(resend:true);
        }
    }
    
    
    
    // ------------------------------------------------------------------------
    // Player progress
    
    public void SubmitProgress(int levelNumber, int score, bool collectedLevelStar, bool collectedSheepStar, bool collectedTimeStar, bool collectedGoldenFleece, float timeLeft, int sheepSaved, bool NotifyIfQueued, OnlineDefs.OnlineRequestCallback completionCallback)
    {
        T17HTTPRequest r = new T17HTTPRequest(HTTPMethods.Put, OnlineDirectoryService.GameURL, "/mobile/progress/"+OnlineAccountMan.instance.player.id,
            completionCallback
        );
        
        r.AddPayloadParameter("level", levelNumber + 1);
        r.AddPayloadParameter("highscore", score);
        r.AddPayloadParameter("star1", collectedLevelStar);
        r.AddPayloadParameter("star2", collectedSheepStar);
        r.AddPayloadParameter("star3", collectedTimeStar);
        r.AddPayloadParameter("fleece", collectedGoldenFleece);
        r.AddPayloadParameter("secondsleft", (double)timeLeft);
        r.AddPayloadParameter("sheepsaved", sheepSaved);

        PushToRequestQueue( r, NotifyIfQueued ? completionCallback : null, OnlineDefs.RequestType.Progress );
    }

    // ------------------------------------------------------------------------    
    // Config
    public void GetAppConfig(OnlineDefs.OnlineRequestCallback completionCallback)
    {
        if( CanSendRequest( completionCallback ) )
        {
            T17HTTPRequest r = new T17HTTPRequest(HTTPMethods.Get, OnlineDirectoryService.GameURL, "/mobile/config/"+OnlineAccountMan.instance.player.id,
                delegate(int statusCode, string message, JsonData data)
                {
                    if (statusCode == OnlineDefs.RequestStatus.Success)
                    {
                        if( m_AppConfigReceivedEvent != null )
                        {
                            // If we got a valid response back then parse and cache it.
                            m_AppConfigReceivedEvent(statusCode, message, data);
                        }
                    }

                    if(completionCallback != null){
                        completionCallback(statusCode, message, data);
                    }
                }
            );
            r.Send(resend:true);
        }
    }
    
    // ------------------------------------------------------------------------    
    // Balance
    public void GetBalance(OnlineDefs.OnlineRequestCallback completionCallback)
    {
        if( CanSendRequest( completionCallback ) )
        {
            T17HTTPRequest r = new T17HTTPRequest(HTTPMethods.Get, OnlineDirectoryService.GameURL, "/mobile/balance/"+OnlineAccountMan.instance.player.id,
                delegate(int statusCode, string message, JsonData data)
                        {
                            if (statusCode == OnlineDefs.RequestStatus.Success)
                            {
                                if( m_BalanceReceivedEvent != null )
                                {
                                    // If we got a valid response back then parse and cache it.
                                    m_BalanceReceivedEvent(data);
                                }
                            }
                    
                            if(completionCallback != null){
                                completionCallback(statusCode, message, data);
                            }
                        }
            );
            r.Send(resend:true);
        }
    }

    // ------------------------------------------------------------------------    
    // Inventory
    public void GetInventory(OnlineDefs.OnlineRequestCallback completionCallback)
    {
        if( CanSendRequest( completionCallback ) )
        {
            T17HTTPRequest r = new T17HTTPRequest(HTTPMethods.Get, OnlineDirectoryService.GameURL, "/mobile/inventory/"+OnlineAccountMan.instance.player.id,
                delegate(int statusCode, string message, JsonData data)
                        {
                            if (statusCode == OnlineDefs.RequestStatus.Success)
                            {
                                if( m_InventoryReceivedEvent != null )
                                {
                                    // If we got a valid response back then parse and cache it.
                                    m_InventoryReceivedEvent(data);
                                }
                            }
                    
                            if(completionCallback != null){
                                completionCallback(statusCode, message, data);
                            }
                        }
            );
            r.Send(resend:true);
        }
    }

    // ------------------------------------------------------------------------    
    // Shop
    public void MakeSoftPurchase(string item_id, float cost, OnlineDefs.OnlineRequestCallback completionCallback)
    {
        if( CanSendRequest( completionCallback ) )
        {
            Log.DebugOut("Serverman::MakeSoftPurchase " + item_id.ToString());
            T17HTTPRequest r = new T17HTTPRequest(HTTPMethods.Put, OnlineDirectoryService.GameURL, "/mobile/purchase/" + OnlineAccountMan.instance.player.id,
                completionCallback);
            r.AddPayloadParameter("item_id", item_id.ToLower());
            r.AddPayloadParameter("cost", (double)cost);
            r.Send(resend:true);
        }
    }
    
    public void MakeHardPurchase(string item_id, string receipt, bool NotifyIfQueued, OnlineDefs.OnlineRequestCallback completionCallback)
    {
        Log.DebugOut("Serverman::MakeHardPurchase " + item_id.ToString());
        T17HTTPRequest r = new T17HTTPRequest(HTTPMethods.Put, OnlineDirectoryService.GameURL, "/mobile/purchase/" + OnlineAccountMan.instance.player.id,
            completionCallback);
        r.AddPayloadParameter("item_id", item_id.ToLower());
        if(receipt != null){
            r.AddPayloadParameter("receipt", receipt);
        }
        PushToRequestQueue( r, NotifyIfQueued ? completionCallback : null, OnlineDefs.RequestType.General );
    }

    // ------------------------------------------------------------------------
    // Rewards

    public void OnGameEvent(string rewardId, int rewardAmount)
    {
        // Reward the player!
        RegisterGameEvent(rewardId, rewardAmount, false, null);
    }

    public void RegisterGameEvent(string rewardId, int rewardAmount, bool NotifyIfQueued, OnlineDefs.OnlineRequestCallback completionCallback)
    {
        T17HTTPRequest r = new T17HTTPRequest(HTTPMethods.Put, OnlineDirectoryService.GameURL, "/mobile/reward/" + OnlineAccountMan.instance.player.id,
            delegate(int statusCode, string message, JsonData data)
            {
                if(GetNumRequestsInQueue(OnlineDefs.RequestType.Rewards) <= 1){
                    // ask for the real balance since we may have made some additional purchases since we started this transaction
                    GetBalance(completionCallback);
                }
            }
        );
        VirtualCurrencyMan.Instance.AddToBalance(rewardAmount);
        r.AddPayloadParameter("reward_id", rewardId);

        PushToRequestQueue( r, NotifyIfQueued ? completionCallback : null, OnlineDefs.RequestType.Rewards );
    }

    // ------------------------------------------------------------------------
    // Item consumption (level skips, levels unlocked)

    public void ConsumeLevelSkip(int levelNumber, int skipNumber, bool NotifyIfQueued, OnlineDefs.OnlineRequestCallback completionCallback)
    {
        ConsumeItem("skip_level_" + skipNumber.ToString());
		
        T17HTTPRequest r = new T17HTTPRequest(HTTPMethods.Put, OnlineDirectoryService.GameURL, "/mobile/progress/" + OnlineAccountMan.instance.player.id,
            completionCallback);
		
        r.AddPayloadParameter("level", levelNumber + 1);
        r.AddPayloadParameter("skipped", true);
		
        PushToRequestQueue( r, NotifyIfQueued ? completionCallback : null, OnlineDefs.RequestType.Progress );
    }

    public void ConsumeUnlockBoss( int levelNumber, int bossNumber, bool NotifyIfQueued, OnlineDefs.OnlineRequestCallback completionCallback)
    {
        ConsumeItem("unlock_boss_" + bossNumber.ToString());

        T17HTTPRequest r = new T17HTTPRequest(HTTPMethods.Put, OnlineDirectoryService.GameURL, "/mobile/progress/" + OnlineAccountMan.instance.player.id,
            completionCallback);

        r.AddPayloadParameter("level", levelNumber + 1);
        r.AddPayloadParameter("unlocked", true);

        PushToRequestQueue( r, NotifyIfQueued ? completionCallback : null, OnlineDefs.RequestType.Progress );
    }

    public void ConsumeLevelHint( int levelNumber, bool isBoss, bool NotifyIfQueued, OnlineDefs.OnlineRequestCallback completionCallback )
    {
        ConsumeItem(isBoss ? "boss_hint" : "normal_hint" );
    }
    
    public void RegisterPushNotificationToken(string token, OnlineDefs.OnlineRequestCallback completionCallback)
    {
        T17HTTPRequest r = new T17HTTPRequest(HTTPMethods.Put, OnlineDirectoryService.GameURL, "/mobile/push/" + OnlineAccountMan.instance.player.id, completionCallback);
        r.AddPayloadParameter("token", token);
        PushToRequestQueue( r, null, OnlineDefs.RequestType.General );
    }
    
    public void GetProgress(int level = -1, OnlineDefs.OnlineRequestCallback completionCallback = null)
    {
        if( CanSendRequest( completionCallback ) )
        {
            string url = "/mobile/progress/"+OnlineAccountMan.instance.player.id;
            if(level != -1){
                url += "?levels=" + level;
            }
            T17HTTPRequest r = new T17HTTPRequest(HTTPMethods.Get, OnlineDirectoryService.GameURL, url,    
                delegate(int statusCode, string message, JsonData data)
                        {
                            if (statusCode == OnlineDefs.RequestStatus.Success)
                            {
                                if( m_PlayerProgressReceivedEvent != null )
                                {
                                    m_PlayerProgressReceivedEvent(data);
                                }
                            }
                    
                            if(completionCallback != null)
                            {
                                completionCallback(statusCode, message, data);
                            }
                        }
            );
            r.Send(resend:true);
        }
    }
    
    public void SaveValue<T>(string key, T value, OnlineDefs.ValueMergeBehaviour type, bool notifyIfQueued = false, OnlineDefs.OnlineRequestCallback completionCallback = null ){
        T17HTTPRequest r = new T17HTTPRequest(HTTPMethods.Put, OnlineDirectoryService.GameURL, "/mobile/save/" + OnlineAccountMan.instance.player.id,
            completionCallback
        );
        string typestr;
        switch(type){
            case OnlineDefs.ValueMergeBehaviour.KeepHigh: typestr="keep-high"; break;
            case OnlineDefs.ValueMergeBehaviour.KeepLow:  typestr="keep-low"; break;
            case OnlineDefs.ValueMergeBehaviour.Replace:
            default: typestr="replace"; break;
        }
        var dic = new Dictionary<string,object>();
        dic.Add("value", value);
        dic.Add("type", typestr);
        r.AddPayloadParameter( key, dic );

        PushToRequestQueue( r, notifyIfQueued ? completionCallback : null, OnlineDefs.RequestType.General );
    }
    
    public void IsServerAvailable(OnlineDefs.OnlineRequestCallback completionCallback)
    {
        if( !OnlineDirectoryService.Reachable )
        {
            completionCallback( OnlineDefs.RequestStatus.ServerError, null, null );
            return;
        }
        
        T17HTTPRequest r = new T17HTTPRequest(HTTPMethods.Get, OnlineDirectoryService.GameURL, string.Empty, completionCallback);
        r.Send(resend:true);
    }

    private bool CanSendRequest( OnlineDefs.OnlineRequestCallback completionCallback )
    {
        if( OnlineDirectoryService.Reachable == false )
        {
            if( completionCallback != null )
            {
                completionCallback( OnlineDefs.RequestStatus.ServerError, "SERVER_NOT_REACHABLE", null );
            }
            return false;
        }
        if( OnlineAccountMan.IsLoggedIn() == false )
        {
            if( completionCallback != null )
            {
                completionCallback( OnlineDefs.RequestStatus.BadRequest, "NOT_LOGGED_IN", null );
            }
            return false;
        }
        return true;
    }

    private void ConsumeItem(string itemId)
    {
        T17HTTPRequest r = new T17HTTPRequest(HTTPMethods.Put, OnlineDirectoryService.GameURL, "/mobile/inventory/" + OnlineAccountMan.instance.player.id,
            delegate(int statusCode, string message, JsonData data)
                    {
                        if (statusCode == OnlineDefs.RequestStatus.Success)
                        {
                            // If we got a valid response back then parse and cache it.
                            GetInventory(null);
                        }
                    }
        );
        r.AddPayloadParameter("item_id", itemId);
        r.AddPayloadParameter("quantity", 1);
        PushToRequestQueue( r, null, OnlineDefs.RequestType.General );
    }

    // ------------------------------------------------------------------------    
    // Syncing server data
    public bool IsSyncingServerData()
    {
        if( m_SyncingDataState == SyncingState.None || 
			m_SyncingDataState == SyncingState.Done || 
			m_SyncingDataState == SyncingState.LoggingIn )
        {
            return false;
        }
        
        return true;
    }
    
    private void OnBeginSyncServerData()
    {
        m_SyncTimer = 0;
        
        if( !OnlineDirectoryService.Reachable || !OnlineAccountMan.IsLoggedIn() )
        {
            return;
        }

        if( m_SyncingDataState == SyncingState.None || m_SyncingDataState == SyncingState.Done || m_SyncingDataState == SyncingState.LoggingIn )
        {
            Log.DebugLorveza("On Begin Sync Server Data...");
            ForceQueueRetry();
            m_SyncingDataState = SyncingState.Pending;
            m_SyncTimer = UnityEngine.Time.realtimeSinceStartup + m_PopupGracePeriod;
        }
    }

    private void UpdateSyncingServerData()
    {
        switch( m_SyncingDataState )
        {
            case SyncingState.None:
                break;

            case SyncingState.LoggingIn:
                {
                    ShowSyncInProgressPopup();
                }
                break;

            case SyncingState.Pending:
                if( m_SyncTimer != 0 && UnityEngine.Time.realtimeSinceStartup > (m_SyncTimer - m_MinPopupDisplayTime) + m_MaxServerSyncTime )
                {
                    Log.DebugLorveza("Aborting the server data sync cos it's taking too long!");
                    m_SyncingDataState = SyncingState.PostSync;
                }
                else
                {
                    ShowSyncInProgressPopup();

                    // Wait until request queue gets empty
                    if( !IsRequestQueueBusy() )
                    {
                        // Pull the player and cache it
                        T17HTTPRequest r = new T17HTTPRequest(HTTPMethods.Get, OnlineDirectoryService.GameURL, "/mobile/account/"+OnlineAccountMan.instance.player.id,
                            OnRecievedSyncData
                        );
                        r.Send(resend:true);
                        m_SyncingDataState = SyncingState.InProgress;
                    }
                }
                break;

            case SyncingState.InProgress:
                if( m_SyncTimer != 0 && UnityEngine.Time.realtimeSinceStartup > (m_SyncTimer - m_MinPopupDisplayTime) + m_MaxServerSyncTime )
                {
                    Log.DebugLorveza("Aborting the server data sync cos it's taking too long!");
                    m_SyncingDataState = SyncingState.PostSync;
                }
                else
                {
                    ShowSyncInProgressPopup();
                    if( !IsRequestQueueBusy() && HTTPManager.NumActiveRequests == 0 )
                    {
                        m_SyncingDataState = SyncingState.PostSync;
                    }
                }
                break;

            case SyncingState.PostSync:
                if( m_PopupId == -1 || UnityEngine.Time.realtimeSinceStartup > m_SyncTimer )
                {
                    OnEndSyncServerData();
                }
                break;

            default:
                if( m_PopupId != -1 )
                {
                    MenuScene.Instance.RemovePopupByID( m_PopupId );
                    m_PopupId = -1;
                }
                break;
        }
    }
    
    public void SuspendQueueUntilNoRequestsActive()
    {
        foreach(HTTPRequestQueue rq in m_RequestQueue){
            rq.SuspendUntilNoRequestsActivite();
        }
    }

    public void ResumeSuspendedQueue()
    {
        foreach(HTTPRequestQueue rq in m_RequestQueue){
            rq.ResumeSuspendedQueue();
        }
    }
        
    private bool IsRequestQueueBusy()
    {
        foreach(HTTPRequestQueue rq in m_RequestQueue){
            if(rq.Count > 0 && rq.QueueRetryTime == 0f){
                return true;
            }
        }
        return false;
    }
    
    public bool IsRequestQueueEmpty(){
        foreach(HTTPRequestQueue rq in m_RequestQueue){
            if(rq.Count > 0){
                return false;
            }
        }
        return true;
    }
    
    public int GetNumRequestsInQueue(OnlineDefs.RequestType type){
        return m_RequestQueue[(int)type].Count;
    }
    
    public void ForceQueueRetry(){
        foreach(HTTPRequestQueue rq in m_RequestQueue){
            rq.ForceRetry();
        }
    }
    
    private void PushToRequestQueue(T17HTTPRequest theRequest, OnlineDefs.OnlineRequestCallback completionCallback, OnlineDefs.RequestType type){
        m_RequestQueue[(int)type].Push(theRequest, completionCallback);
    }
    
    private void ShowSyncInProgressPopup()
    {
        // Haven't already created this popup and the grace period has passed and we're in the frontend
        if( m_PopupId == -1 && UnityEngine.Time.realtimeSinceStartup >= m_SyncTimer &&
            MenuScene.Instance != null && !FrontendMan.Instance.AreWeInGame() )
        {
            Log.DebugLorveza("Showing contacting server popup...");
            m_PopupId = MenuScene.Instance.CreatePopup( "Popups/ConnectingToServerPopUp" );
            
            // Replace the text of this popup
            GameObject popup = MenuScene.Instance.GetPopupObject( m_PopupId );
            if( popup != null )
            {
                UILocalize[] labels = popup.GetComponentsInChildren<UILocalize>();
                foreach( UILocalize uiLabel in labels )
                {
                    if( uiLabel.key.ToLower().Contains("body") )
                    {
                        uiLabel.key = "FEText.SyncingData";
                        break;
                    }
                }
            }
            
            m_SyncTimer = UnityEngine.Time.realtimeSinceStartup + m_MinPopupDisplayTime;
        }
    }

    private void OnRecievedSyncData(int statusCode, string message, JsonData data)
    {
        if (statusCode == OnlineDefs.RequestStatus.Success)
        {
            if( m_AppConfigReceivedEvent != null && data != null && data.IsObject && data.Keys.Contains("config") )
            {
                JsonData config = data["config"];
                if( config != null )
                {
                    m_AppConfigReceivedEvent(statusCode, message, config);
                }
            }

            if( m_BalanceReceivedEvent != null )
            {
                m_BalanceReceivedEvent(data);
            }

            if( m_InventoryReceivedEvent != null )
            {
                m_InventoryReceivedEvent(data);
            }
            
            if( m_PlayerProgressReceivedEvent != null )
            {
                m_PlayerProgressReceivedEvent(data);
            }
            
            if( m_LeaderboardReceivedEvent != null )
            {
                m_LeaderboardReceivedEvent(data);
            }
            
            if( m_SaveDataReceivedEvent != null )
            {
                m_SaveDataReceivedEvent(data);
            }
        }
        
        m_SyncingDataState = SyncingState.PostSync;
    }
    
    private void OnEndSyncServerData()
    {
        m_SyncingDataState = SyncingState.Done;
        
        if( m_PopupId != -1 )
        {
            MenuScene.Instance.RemovePopupByID(m_PopupId);
            m_PopupId = -1;
        }

        m_SyncTimer = 0;
        m_LoggingIn = false;
        
        Log.DebugLorveza("On End Sync Server Data");
    }
}
