/*
 * A static hub of game-wide notification events. Each On method raises its matching event only
 * when something has subscribed, so callers need no null checks. OnLevelCompleted talks to the
 * server first: it queues a friend-score check, suspends the server queue, and submits progress.
 * Only then does it raise the level-completed event. Rating the app raises the generic game event,
 * with a reward read from app config.
 */
using System;
using UnityEngine;

public class EventMan
{
  public static event System.Action m_NewSessionStartedEvent;
  public static event System.Action<int> m_LevelCompletedEvent;
  public static event System.Action<string, int> m_GameEvent;
  public static event System.Action m_BalanceUpdatedEvent;
  public static event System.Action m_InventoryUpdatedEvent;
  public static event System.Action m_ScoresUpdatedEvent;
  public static event System.Action m_PlayerProgressUpdatedEvent;
  public static event System.Action m_AppConfigUpdatedEvent;
  public static event System.Action m_SaveDataUpdatedEvent;



  // invoke the events ---------------------------------------
  public static void OnLevelCompleted(int levelNumber, string levelName, int score, bool collectedLevelStar, bool collectedSheepStar, bool collectedTimeStar, bool collectedGoldenFleece, float timeLeft, int sheepSaved)
  {

#region Check Friend Records
    // The callback resumes the queue that is suspended just after this call. The resume runs when
    // the reply arrives, whether or not it carries data.
    ServerMan.instance.HasBeatenFriend(levelNumber, score,
     (statusCode, message, data) =>
     {
       ServerMan.instance.ResumeSuspendedQueue();
       if (data != null)
       {
         try
         {
           // Only the first friend entry is used. It may arrive as a string, a long or an int, and
           // each form is turned into a string for the brag share. Any unexpected shape throws
           // inside the try, where it is logged instead of propagating.
           LitJson.JsonData friendsArray = data["friends"];
           if (friendsArray != null && friendsArray.IsArray && friendsArray.Count > 0)
           {
             LitJson.JsonData bestFriend = friendsArray[0];
             if (bestFriend != null)
             {
               if (bestFriend.IsString)
                 ShareMan.Instance.RegisterBeatenFriendsScore("social_brag_friend", (string)bestFriend, levelName);
               else if(bestFriend.IsLong)
                  ShareMan.Instance.RegisterBeatenFriendsScore("social_brag_friend", ((long)bestFriend).ToString(), levelName);
               else
                 ShareMan.Instance.RegisterBeatenFriendsScore("social_brag_friend", ((int)bestFriend).ToString(), levelName);
             }
           }
         }
         catch (System.Exception e)
         {
           Debug.Log("Exception in Eventman.OnLevelCompleted: " + e.Message);
         }
       }
     });
    // This runs after the friend check is queued and before SubmitProgress, so the progress
    // request is added while the queue is suspended. The friend check's callback resumes it.
    ServerMan.instance.SuspendQueueUntilNoRequestsActive();
#endregion
    ServerMan.instance.SubmitProgress(levelNumber, score,
      collectedLevelStar, collectedSheepStar, collectedTimeStar, collectedGoldenFleece,
      timeLeft, sheepSaved, false,
     (statusCode, message, data) =>
     {
       // The balance is refetched only when at most one progress request remains queued, which
       // avoids a balance fetch for every queued submission. The level's leaderboard is
       // invalidated on every reply.
       if (ServerMan.instance.GetNumRequestsInQueue(OnlineDefs.RequestType.Progress) <= 1)
       {
         ServerMan.instance.GetBalance(null);
       }
       LeaderboardMan2.instance.Invalidate(levelNumber, null);
     });

    // Listeners hear of the completion at once, before either server reply has arrived.
    if (m_LevelCompletedEvent != null)
      m_LevelCompletedEvent(levelNumber);
  }

  public static void OnNewSessionStarted()
  {
    if (m_NewSessionStartedEvent != null)
      m_NewSessionStartedEvent();
  }

  public static void OnPostedToFacebook(string shareRewardID, int rewardAmount)
  {
    if (m_GameEvent != null)
      m_GameEvent(shareRewardID, rewardAmount);
  }

  public static void OnRatedTheApp()
  {
    // The reward falls back to 300 when app config has no "social_rating" value. The same key is
    // also used as the event's reward ID.
    int rewardAmount = AppConfigData.Instance.GetInt("social_rating", 300);
    if (m_GameEvent != null)
      m_GameEvent("social_rating", rewardAmount);
  }

  public static void OnBalanceUpdated()
  {
    if (m_BalanceUpdatedEvent != null)
      m_BalanceUpdatedEvent();
  }

  public static void OnInventoryUpdated()
  {
    if (m_InventoryUpdatedEvent != null)
      m_InventoryUpdatedEvent();
  }

  public static void OnScoresUpdated()
  {
    if (m_ScoresUpdatedEvent != null)
      m_ScoresUpdatedEvent();
  }

  public static void OnProgressUpdated()
  {
    if (m_PlayerProgressUpdatedEvent != null)
      m_PlayerProgressUpdatedEvent();
  }

  public static void OnAppConfigUpdated()
  {
    if (m_AppConfigUpdatedEvent != null)
      m_AppConfigUpdatedEvent();
  }

  public static void OnSaveDataUpdated()
  {
    if (m_SaveDataUpdatedEvent != null)
      m_SaveDataUpdatedEvent();
  }
}
