// Stands in for the device's push notification service (for NotificationMan, over
// src/INotifications.cs). This machine has no push service: a registration is answered on the
// next poll by a refusal, so no token is given, remote notifications stay off and none arrive.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PushNotificationService : INotifications
{
    private bool m_Initialised;
    private bool m_RegistrationPending;

    public void Initialise()
    {
        m_Initialised = true;
    }

    public void RegisterForRemoteNotifications(Action<string> OnRecievedNotificationToken, Action<Dictionary<string, object>> OnRecievedRemoteNotification)
    {
        m_RegistrationPending = m_Initialised;
    }

    /// <summary>
    /// On only once a registration has been granted, which never happens here.
    /// </summary>
    public bool AreRemoteNotificationsEnabled()
    {
        return false;
    }

    public void Update()
    {
        if (m_RegistrationPending)
        {
            m_RegistrationPending = false;
            Debug.Log("Push notifications: registration refused, no push service on this device");
        }
    }
}
