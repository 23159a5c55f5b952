/*
 * Remote registration takes two callbacks: one gets the notification token string and the other
 * gets each remote notification's payload as a dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//Interface for platform-specific notification implementations
public interface INotifications
{
	void Initialise();
	void RegisterForRemoteNotifications( Action<String> OnRecievedNotificationToken, Action<Dictionary<string,object>> OnRecievedRemoteNotification );
	bool AreRemoteNotificationsEnabled();
	void Update();
}
