/*
 * Shows one level's leaderboard in a fixed row of UserViewer slots, fetched from LeaderboardMan2.
 * When logged in, it shows either the first rows or a window around the player; when logged out,
 * every slot shows an unknown user. Clicking either starts a Facebook login or flips between the
 * two views. A login or a scores-updated event triggers a refetch, and the parent background
 * button is enabled only when clicking would change something.
 */
using UnityEngine;
using System.Collections.Generic;

// Class to simply and consisely display leaderboard information, hooks up to the LeaderboardMan2
// Displayed Leaderboard can be toggled by user clicking on the label.
public class LeaderboardViewer : MonoBehaviour {

    /// <summary>
    /// Top shows the first ranks; PlayerRelative shifts the window so the player's own rank is
    /// visible.
    /// </summary>
    public enum LeaderboardType
    {
        Top = 0,
        PlayerRelative,
    }

    
    /// <summary>
    /// The slot count sets how many ranks are shown and drives the window arithmetic below.
    /// </summary>
    public UserViewer[] m_LeaderboardEntries;
    LeaderboardType m_LeaderboardView = LeaderboardType.Top;

    private int m_LevelNumber = -1;
    
    private UIButton m_BackgroundButton;
    
    /// <summary>
    /// Only a changed value resets the slots and requests data; assigning the current level again
    /// does nothing.
    /// </summary>
    public int levelNumber
    {
        get { return m_LevelNumber; }
        set
        {
            if( value != m_LevelNumber)
            {
                m_LevelNumber = value;
                SetToDefault();
                PopulateLeaderboard();
            }
        }
    }
    	
	/// <summary>
	/// Slots start as unknown users; while logged in each slot's type index is one higher than its
	/// position, while logged out it equals the position.
	/// </summary>
	void Awake () 
    {	
        m_BackgroundButton = GetComponentInParent<UIButton>();
        
        // Initialize to blank (in default way).
        for( int i=0; i<m_LeaderboardEntries.Length; i++)
        {
            if( (OnlineAccountMan.instance != null) && OnlineAccountMan.instance.IsLoggedInToFacebook())
            {
                m_LeaderboardEntries[i].SetToUnknownUser( (UserViewer.UserType) (i+1));
            }
            else
            {
                m_LeaderboardEntries[i].SetToUnknownUser( (UserViewer.UserType) i);
            }
        }
        
        if( m_BackgroundButton != null)
            m_BackgroundButton.enabled = false;
        
        // Both subscriptions are removed in OnDestroy.
        ServerMan.m_LoggedInEvent += OnLoggedIn;
        EventMan.m_ScoresUpdatedEvent += OnScoresUpdated;
	}
	
    void Start () {
	}

	void OnDestroy () {
        ServerMan.m_LoggedInEvent -= OnLoggedIn;
        EventMan.m_ScoresUpdatedEvent -= OnScoresUpdated;
	}

    /// <summary>
    /// A negative level means no level is set yet, so no request is made.
    /// </summary>
    void PopulateLeaderboard()
    {
        if( m_LevelNumber < 0)
        {
            return;
        }
    
        // Captured so a reply that arrives after the level changed can be recognised and dropped.
        int levelNumber = m_LevelNumber;
        LeaderboardMan2.instance.GetLeaderboard( m_LevelNumber, delegate( List<LeaderboardMan2.LeaderboardEntry> Leaderboard)
            {
                // a reply for a level shown before this one
                if( levelNumber != m_LevelNumber)
                {
                    return;
                }

                // nothing returned - how we show the default bots
                if( Leaderboard == null)
                {
                    SetToDefault();
                    return;
                }
            
                int startIdx = 0;
                int myRank = -1;
                // When the player is found past the first rows, the window is centred on them and
                // then clamped so it neither runs off the end nor starts below zero. When the
                // player is missing, startIdx stays 0.
                if( m_LeaderboardView == LeaderboardType.PlayerRelative)
                {
                    string myId = OnlineAccountMan.instance.GetUser( "me").id;
                    
                    for( int i = 0; i < Leaderboard.Count; i++)
                    {
                        if( Leaderboard[i].id == myId)
                        {
                            myRank = i;
                            // set the startIdx to display around us (e.g. rank 10 -> 4-8)
                            if ( i < m_LeaderboardEntries.Length)
                            {
                                // me at the top, just show first 5 entries
                                startIdx = 0;
                            }
                            else 
                            {
                                // ensure we're not at the end.
                                startIdx = i - m_LeaderboardEntries.Length/2;
                                
                                // With 5 slots, the player at index 9 and 11 entries, the centred
                                // start 7 leaves only 4 entries, so it moves to 6 and shows ranks
                                // 7 to 11.
                                if( Leaderboard.Count - startIdx < m_LeaderboardEntries.Length)
                                {
                                    startIdx = Leaderboard.Count - m_LeaderboardEntries.Length;
                                }
                                if( startIdx < 0)
                                {
                                    startIdx = 0;
                                }
                            }
                            break;
                        }
                    }
                }
                else // top5
                {
                    // The top view always starts at index 0; the player's index is found only to
                    // set the background button.
                    string myId = OnlineAccountMan.instance.GetUser("me").id;

                    for( int i = 0; i < Leaderboard.Count; i++)
                    {
                        if( Leaderboard[i].id == myId)
                        {
                            myRank = i;
                            break;
                        }
                    }
                }
                
                int listIdx = 0;
                int rankIdx = startIdx;

                // Slot position and leaderboard index advance together from startIdx; slots past
                // the end of the list fall back to unknown users.
                for( int i = 0; i < m_LeaderboardEntries.Length; i++)
                {       
                    if ( OnlineAccountMan.instance.IsLoggedInToFacebook())
                    {
                        if( rankIdx < Leaderboard.Count)
                        {
                            // Displayed rank is the one-based list index.
                            m_LeaderboardEntries[ listIdx].SetUser( Leaderboard[ rankIdx].id, null, null, Leaderboard[ rankIdx].score, rankIdx + 1);
                        }
                        else 
                        {
                            m_LeaderboardEntries[ listIdx].SetToUnknownUser( (UserViewer.UserType) (listIdx + 1));
                        }
                    }
                    else
                    {
                        // Logged-out players see only unknown users, even when leaderboard data
                        // arrived.
                        m_LeaderboardEntries[ listIdx].SetToUnknownUser( (UserViewer.UserType) (listIdx));
                    }
                    
                    listIdx++;
                    rankIdx++;
                }
                
                // if we're not logged in, we display all the bots
                if( m_BackgroundButton != null)
                {
                    // Logged in, the button is disabled when the list is shorter than the slots or
                    // the player is within the first slots, including not found (-1). It is
                    // enabled only when the player sits below the first screen, for example at
                    // index 7 of 20 with 5 slots.
                    if( !OnlineAccountMan.instance.IsLoggedInToFacebook())
                        m_BackgroundButton.enabled = true;
                    else if( Leaderboard.Count < m_LeaderboardEntries.Length || myRank < m_LeaderboardEntries.Length)
                        m_BackgroundButton.enabled = false;
                    else
                        m_BackgroundButton.enabled = true;
                }
                
            });
    }
    
    /// <summary>
    /// Login is started with no callback; the list is refreshed later through the logged-in event.
    /// </summary>
    public void OnClicked()
    {
        if( !OnlineAccountMan.instance.IsLoggedInToFacebook())
        {
            OnlineAccountMan.instance.LoginToFacebook(null);
        }
        else
        {
            m_LeaderboardView = (m_LeaderboardView == LeaderboardType.PlayerRelative) ? LeaderboardType.Top : LeaderboardType.PlayerRelative;
            PopulateLeaderboard();
        }
    }
    
    void OnLoggedIn()
    {
        PopulateLeaderboard();
    }
    
    void OnScoresUpdated()
    {
        PopulateLeaderboard();
    }
    
    /// <summary>
    /// Resets every slot to its unknown user and enables the background button only while logged
    /// out, so clicking can start a login.
    /// </summary>
    void SetToDefault()
    {
        for( int i = 0; i < m_LeaderboardEntries.Length; i++)
        {
            if ( OnlineAccountMan.instance.IsLoggedInToFacebook())
            {
                m_LeaderboardEntries[i].SetToUnknownUser( (UserViewer.UserType) (i+1));
            }
            else
            {
                m_LeaderboardEntries[i].SetToUnknownUser( (UserViewer.UserType) (i));
            }
        }
        
        if( m_BackgroundButton != null)
        {
            if( OnlineAccountMan.instance.IsLoggedInToFacebook())
                m_BackgroundButton.enabled = false;
            else
                m_BackgroundButton.enabled = true;
        }
    }
}
