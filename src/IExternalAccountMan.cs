/*
 * Login receives the profile and friend list by reference so an implementation can replace them,
 * and reports through an int and string callback; Update and OnApplicationPause hand frame and
 * pause events to the implementation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//Interface for platform-specific implementations of ExternalAccountMan
public interface IExternalAccountMan 
{
	void Initialise( Action OnInitialised );
	void Update();
	void Login( ref OnlineUserProfile profile, ref List<OnlineUserProfile> friends, Action<int, string> callback  );
	void Logout();
	bool IsLoggedIn();
	void GetUserPicture( string id, Action<Texture> callback, int? width = null, int? height = null, string type = null );
	void Share( ShareMan.ShareInfo shareInfo, Action<int, string> callback );
	void OnApplicationPause( bool pauseStatus );
}
