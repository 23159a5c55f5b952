using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Remote (push) notifications over the device's notification service. Once the player is logged
/// in to the server it registers for them, and the token the service gives is sent to the server,
/// which pushes to it.
/// </summary>
public class NotificationMan : MonoBehaviour
{
    private static NotificationMan m_instance = null;
    public static NotificationMan instance { get { return m_instance; } }

    private INotifications m_Notifications;
    private bool m_Registered = false;

    private void Awake()
    {
        if (m_instance == null)
        {
            m_instance = this;
            DontDestroyOnLoad(gameObject);
            m_Notifications = new PushNotificationService(); // Android/ IOS would each have their own service.
            m_Notifications.Initialise();
            ServerMan.m_LoggedInEvent += OnLoggedIn;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        if (m_instance == this)
        {
            ServerMan.m_LoggedInEvent -= OnLoggedIn;
        }
    }

    private void Update()
    {
        m_Notifications.Update();
    }

    public bool AreRemoteNotificationsEnabled()
    {
        return m_Notifications.AreRemoteNotificationsEnabled();
    }

    // The token is sent for the logged-in player's account, so registration waits for a login.
    private void OnLoggedIn()
    {
        if (!m_Registered && OnlineAccountMan.IsLoggedIn())
        {
            m_Registered = true;
            m_Notifications.RegisterForRemoteNotifications(OnRecievedNotificationToken, OnRecievedRemoteNotification);
        }
    }

    private void OnRecievedNotificationToken(string token)
    {
        Log.DebugOut("NotificationMan:: push token received: " + token, Log.Category.Server);
        ServerMan.instance.RegisterPushNotificationToken(token, null);
    }

    private void OnRecievedRemoteNotification(Dictionary<string, object> notification)
    {
        foreach (KeyValuePair<string, object> entry in notification)
        {
            Log.DebugOut("NotificationMan:: remote notification " + entry.Key + "=" + entry.Value, Log.Category.Server);
        }
    }
}
