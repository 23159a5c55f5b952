/*
 * Keeps one persistent instance that caches friends-only leaderboards for up to 60 levels and
 * hands them to callers through callbacks. GetLeaderboard answers from the cache while a shared
 * one-minute window is open, and otherwise fetches every leaderboard from ServerMan. Invalidate
 * and server-pushed data also refresh the cache. All three routes pass the JSON reply to
 * DecodeLeaderboardData, which replaces the list of each level present in the reply and leaves
 * other levels untouched. Beyond the lists, the only cache state is the expiry time: a failed
 * request sets it to zero, so the next GetLeaderboard call goes back to the server.
 */
using UnityEngine;
using System.Collections.Generic;

// Class to download and cache leaderboard data
// Caches leaderboard for set amount of time.
public class LeaderboardMan2 : MonoBehaviour
{
	/// <summary>
	/// Read-only pair of player id and score. Ordering and equality both look at the score alone,
	/// so two players with the same score compare equal, and a null entry ranks below any entry.
	/// </summary>
	public class LeaderboardEntry : System.IComparable<LeaderboardEntry>, System.IEquatable<LeaderboardEntry>
	{
		private string m_id;
		private int m_score;
		
		public LeaderboardEntry(string id, int score)
		{
			m_id = id;
			m_score = score;
		}
		
		public string id
		{
			get
			{
				return m_id;
			}
		}
		
		public int score
		{
			get
			{
				return m_score;
			}
		}
		
		
		public int CompareTo( LeaderboardEntry other)
		{
			if( other == null)
			{
				return 1;
			}
			return m_score.CompareTo( other.score);
		}
		
		public bool Equals(LeaderboardEntry other)
		{
			if( other == null)
			{
				return false;
			}
			return m_score.Equals( other.score);
		}
	}

    public delegate void CompletionCallback();
    
    /// <summary>
    /// Set by the first Awake and kept across scene loads; later copies destroy themselves, so
    /// every caller reaches the same cache.
    /// </summary>
    static LeaderboardMan2 m_instance = null;
    public static LeaderboardMan2 instance
    {
        get { return m_instance; }
    }
    
    /// <summary>
    /// Array size; a list's index is the server level minus one, so server levels 1 to 60 fit.
    /// </summary>
    private const int MaxNumLeaderboards = 60;   // update if we ever go past 60 levels!
    private const float CacheRefreshInterval = 60.0f;
    
    /// <summary>
    /// Each list is created once in Awake and afterwards only cleared and refilled, never replaced,
    /// so a list already given to a caller reflects later decodes.
    /// </summary>
    private List<LeaderboardEntry>[] m_Leaderboards = new List<LeaderboardEntry>[MaxNumLeaderboards];

    /// <summary>
    /// Realtime second at which the cache stops being trusted; zero means it is already expired,
    /// which is also its starting value.
    /// </summary>
    private float m_CacheExpireTime = 0.0f;
    
    
    
    /// <summary>
    /// Only the surviving instance subscribes to pushed leaderboard data, so a duplicate never
    /// decodes into a second cache.
    /// </summary>
    void Awake()
    {
        if( m_instance == null)
        {
            m_instance = this;
            DontDestroyOnLoad(gameObject);
    
            for( int i=0; i<MaxNumLeaderboards; i++)
            {
                m_Leaderboards[i] = new List<LeaderboardEntry>();
            }
           
            ServerMan.m_LeaderboardReceivedEvent += OnReceivedLeaderboardData;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }   
    
    void Start () 
    {
    }

	void Update () 
    {
	}
	
    /// <summary>
    /// Mirrors Awake: only the instance that subscribed unsubscribes.
    /// </summary>
    void OnDestroy()
    {
        if( this == m_instance)
        {
            ServerMan.m_LeaderboardReceivedEvent -= OnReceivedLeaderboardData;
        }   
    }
    
    /// <summary>
    /// Passes the callback the cached list of the zero-based level, or null when the level is out
    /// of range or the server request or decode fails.
    /// </summary>
    public void GetLeaderboard( int levelNumber, System.Action<List<LeaderboardEntry>> callback)
    {
        // A level of 60 or more is answered with null at once, without contacting the server.
        if( levelNumber >= MaxNumLeaderboards)
        {
            callback(null);
            return;
        }
            
      
        // Cache hit: the callback gets the cached list object itself, not a copy.
        if( Time.realtimeSinceStartup < m_CacheExpireTime)
        {
            if( levelNumber < MaxNumLeaderboards)
            {   
                if( callback != null)
                    callback(m_Leaderboards[levelNumber]);
            }
            else
            {
                Debug.LogError("LeaderboardMan::GetLeaderboard requested a leaderboard out of range : " + levelNumber + " (max=" + MaxNumLeaderboards + ")");
                
                if( callback != null)
                    callback(null);
            }
        }
        else
        {
            // server request
            m_CacheExpireTime = Time.realtimeSinceStartup + CacheRefreshInterval;
            // The expiry was pushed forward before this request, so calls made while it is in
            // flight are answered from the cache instead of sending another request.
            ServerMan.instance.GetAllLeaderboards( delegate(int statusCode, string message, LitJson.JsonData data)
            {
                if( statusCode != OnlineDefs.RequestStatus.Success)
                {
                    // Resetting the expiry to zero makes the next call retry the server instead of
                    // serving a cache that failed to load.
                    m_CacheExpireTime = 0.0f;
                    callback(null);
                }
                else if( !DecodeLeaderboardData( data))
                {
                    m_CacheExpireTime = 0.0f;
                    callback(null);
                }
                else
                {
                    // The window restarts from the time the reply arrived, not the time it was
                    // requested.
                    m_CacheExpireTime = Time.realtimeSinceStartup + CacheRefreshInterval; 
                    callback(m_Leaderboards[levelNumber]);
                }
            });
            
            
        }
        
    }
    
    /// <summary>
    /// Linear search of one cached level; returns the first matching entry's score, or -1 when the
    /// level is out of range or the player is absent.
    /// </summary>
    public int GetCachedScore( int levelNumber, string playerId)
    {
        int score = -1;
        
        if( levelNumber < MaxNumLeaderboards)
        {   
            foreach( LeaderboardEntry entry in m_Leaderboards[levelNumber])
            {
                if( entry.id == playerId)
                {
                    return entry.score;
                }
            }
        }
    
        return score;
    }
    
    /// <summary>
    /// Passes -1, which leaves the requested-levels string empty.
    /// </summary>
    public void Invalidate( CompletionCallback callback = null)
    {
        Invalidate( -1, callback);
    }
    
    public void Invalidate( int levelNumber, CompletionCallback callback = null)
    {
        string requestedLevels = string.Empty;
    
        if( levelNumber >= 0)
        {
            // Both numbers are converted to the server's one-based levels; for level 4 with
            // highest available level 9 the request string is "5,10".
            requestedLevels = string.Format( "{0},{1}", levelNumber + 1, PlayerProgressMan.Instance.GetHighestLevelAvailable() + 1);
        }
        
        // A successful reply updates the lists but does not move the expiry; a failed one expires
        // the cache. The callback runs in every outcome.
        ServerMan.instance.GetLeaderboard( requestedLevels, delegate(int statusCode, string message, LitJson.JsonData data)
        {
            if( statusCode != OnlineDefs.RequestStatus.Success)
            {
                m_CacheExpireTime = 0.0f;
            }
            else if( !DecodeLeaderboardData( data))
            {
                m_CacheExpireTime = 0.0f;
            }
            
            if( callback != null)
                callback();
        });
    }
    
    /// <summary>
    /// Handles leaderboard data pushed by ServerMan: on a good decode it restarts the cache window
    /// and notifies listeners through EventMan.OnScoresUpdated.
    /// </summary>
    private void OnReceivedLeaderboardData( LitJson.JsonData data)
    {
        if( DecodeLeaderboardData( data))
        {
            m_CacheExpireTime = Time.realtimeSinceStartup + CacheRefreshInterval; 
            EventMan.OnScoresUpdated();
        }

        // A follow-up request for the highest available level is sent whether or not the pushed
        // data decoded; its reply updates the lists but neither the expiry nor listeners.
        ServerMan.instance.GetLeaderboard( PlayerProgressMan.Instance.GetHighestLevelAvailable(), delegate(int statusCode, string message, LitJson.JsonData data2)
            {
                if( statusCode == OnlineDefs.RequestStatus.Success)
                {
                    DecodeLeaderboardData( data2);
                }
        });
	}
    
    /// <summary>
    /// Accepts either {"rankings": {"campaign": ...}} or a top-level {"campaign": ...}. Each
    /// campaign key is a level number holding an object of player id to score. Returns true only
    /// when a campaign object was found and fully walked.
    /// </summary>
    public bool DecodeLeaderboardData( LitJson.JsonData data)
    {
        bool success = false;
        
        try
		{
            // Check how the leaderboard is structured.  There are two
            // Cases 
            // 1. We've just retrieved the whole leaderboard (level 0)
            //  a) In this case we store the whole thing in our cache
            // 2. We've retrieved a single leaderboard via incremental updates (e.g. score submission)
            //  a) In which case we merge with our current cache (in case we have leaderboards for levels >= 1)
            
            LitJson.JsonData campaignRankings = null; 

            // A reply that is not a JSON object returns false before friends progress is
            // forwarded.
            if( data == null || !data.IsObject || data.Keys == null) return false;
            
            // In the nested form, only the "rankings" object is forwarded as friends progress;
            // otherwise the whole reply is.
            if( data.Keys.Contains( "rankings"))    
            {
                LitJson.JsonData rankings = data["rankings"];
                
                if( rankings != null && rankings.IsObject && rankings.Keys != null && rankings.Keys.Contains( "campaign"))
                {
                    campaignRankings = rankings["campaign"];
                }
                
                OnlineAccountMan.instance.OnRecievedFriendsProgressData(rankings);
            }
            else
            {
                if(data.Keys.Contains( "campaign"))
                {
                    campaignRankings = data["campaign"];
                }
                OnlineAccountMan.instance.OnRecievedFriendsProgressData(data);
            }


            // Without a campaign object nothing in the cache changes and the method returns false.
            if( campaignRankings != null && 
                campaignRankings.IsObject && 
                campaignRankings.Keys != null)
            {
                foreach (string levelString in campaignRankings.Keys)
                {
                    int levelNumber = -1;

                    // Keys that are not integers are skipped, leaving no level touched for them.
                    if( int.TryParse( levelString, out levelNumber))
                    {
                        // server level 1 == index 0
                        levelNumber--;

                        // Only levels present in the reply are cleared, so a partial reply merges
                        // into the cache instead of wiping it.
                        if( levelNumber >= 0 && levelNumber < MaxNumLeaderboards)
                        {
                            // clear our current cache
                            m_Leaderboards[levelNumber].Clear();
                        }

                        LitJson.JsonData rankList = campaignRankings[ levelString];

                        if( rankList != null && rankList.Keys != null)
                        {
                            foreach (string anId in rankList.Keys)
                            {
                                LitJson.JsonData rank = rankList[ anId];
                                int score = -1;
                                
                                // Scores may arrive as JSON ints, numeric strings or doubles; any
                                // other type, or an unparsable string, leaves the score at -1.
                                if( rank != null)
                                {
                                    if( rank.IsInt)
                                    {
                                        score = (int) rank;
                                    }
                                    else if( rank.IsString)
                                    {
                                        if( !int.TryParse( (string) rank, out score))
                                            score = -1;
                                    }
                                    else if( rank.IsDouble)
                                    {
                                        // Doubles are truncated toward zero, so 1234.9 becomes
                                        // 1234.
                                        score = (int) (double) rank;
                                    }
                                }

                                // Entries are kept only for the player or a friend and only with a
                                // parsed score. They are appended in the order the JSON lists
                                // them; nothing here sorts them.
                                if( OnlineAccountMan.instance.IsFriendOrMe( anId))
                                {
                                    if( score != -1 && levelNumber < MaxNumLeaderboards)
                                    {
                                        m_Leaderboards[levelNumber].Add( new LeaderboardEntry( anId, score));
                                    }
                                    else
                                    {
                                        Log.DebugLorveza("Error parsing the leaderboard data returned from the server.   Level: " + levelNumber + "   entry: " + anId + 
                                                       "  " + score.ToString());
                                    }
                                }
                                else
                                {
                                         
                                    // We've got one of our friends back who isn't one of our friends - this is abnormal!
                                    Log.DebugLorveza("Server returned a leaderboard entry that isn't one of our friends. Ignoring!  Level: " + levelNumber + "   entry: " + anId + "  " + score.ToString());
                                }
                            }
                        }
                    }
                }
                // Reached only after every level in the campaign object was walked without an
                // exception.
                success = true;
            }
        }
        catch( System.Exception e)
        {
            // After an exception, levels already processed keep their new contents, but the method
            // returns false, so callers treat the cache as failed.
            Log.DebugLorveza("Exception parsing the leaderboard data returned from the server: " + e.Message);
        } 
        
        return success;
    }
}
