/*
 * Asks a fixed directory service for the game and analytics server URLs when the object starts and
 * exposes them through static properties, which return empty values or false until an instance
 * exists. Reachable is true only after the game URL has been parsed; a failed or incomplete reply
 * schedules another attempt after RetryTime seconds, and Update makes that attempt only while the
 * player is not in a game.
 */
using System;
using LitJson;
using UnityEngine;
using BestHTTP;

public class OnlineDirectoryService : MonoBehaviour
{
    private const string DirectoryService = "https://ads.gameservice.example";
    private const float RetryTime = 15.0f;

    private bool m_Reachable;
    /// <summary>
    /// Zero means no retry is pending; Update only acts on a non-zero time.
    /// </summary>
    private float m_RetryTime;
    private string m_GameURL = String.Empty;
    private string m_AnalyticsURL = String.Empty;

    private static OnlineDirectoryService m_instance = null;

    public static string GameURL { get { if (m_instance == null) { return string.Empty; } return m_instance.m_GameURL; } }
    public static string AnalyticURL { get { if (m_instance == null) { return string.Empty; } return m_instance.m_AnalyticsURL; } }
    public static bool Reachable { get { if (m_instance == null) { return false; } return m_instance.m_Reachable; } }

    private void Awake ()
    {
        if (m_instance == null)
        {
            m_instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start ()
    {
        GetServerURLs();
    }

    private void Update ()
    {
        if (m_RetryTime != 0.0f && Time.time > m_RetryTime && !FrontendMan.Instance.AreWeInGame())
        {
            GetServerURLs();
        }
    }

    private void GetServerURLs ()
    {
        // Marking the service unreachable while the request is in flight holds back anything that
        // waits on Reachable, such as automatic login.
        m_Reachable = false;
        m_RetryTime = 0.0f;

        T17HTTPRequest request = new T17HTTPRequest(HTTPMethods.Get, DirectoryService, null, (int statusCode, string responseMessage, JsonData JSONData) =>
        {
            bool BParsed = false;
            if (statusCode == OnlineDefs.RequestStatus.Success && JSONData != null)
            {
                // Only the game URL decides success; the analytics URL is optional and keeps its
                // old value when missing.
                if (JSONData.Keys.Contains("game") && JSONData["game"] != null && JSONData["game"].Keys.Contains("url") && JSONData["game"]["url"] != null)
                {
                    m_GameURL = JSONData["game"]["url"].ToString();
                    BParsed = true;
                }

                if (JSONData.Keys.Contains("analytics") && JSONData["analytics"] != null && JSONData["analytics"].Keys.Contains("url") && JSONData["analytics"]["url"] != null)
                {
                    m_AnalyticsURL = JSONData["analytics"]["url"].ToString();
                }
            }

            if (BParsed)
            {
                Log.DebugOut("Directory Service: gameURL=" + m_GameURL, Log.Category.Server);
                Log.DebugOut("Directory Service: analyticURL=" + m_AnalyticsURL, Log.Category.Server);
                m_Reachable = true;
                m_RetryTime = 0.0f;
            }
            else
            {
                Log.ErrorOut(" *********** WARNING: FAILED TO GET SERVER PATHS ***************\n" + responseMessage);

                m_Reachable = false;

                // Uses Time.time, so the wait follows game time rather than real time.
                m_RetryTime = Time.time + RetryTime;
            }
        });

        request.Send();
    }

}
