/*
 * Asks the player to log in to Facebook before sharing. The buttons stay disabled while the login
 * request runs, and a successful result replaces this popup with the share popup.
 */
using UnityEngine;
using System;
using Prime31;

public class LoginToSharePopUp : MonoBehaviour
{
	public UIButton[] m_Buttons;
	
	public void OnLoginToFacebook()
	{
		// Disabled before the request so it cannot be sent twice; OnFacebookLoginResult turns the
		// buttons back on whatever the result.
		SetButtonEnableStates(false);
		OnlineAccountMan.instance.LoginToFacebook(OnFacebookLoginResult);
	}
	
	public void OnClose()
	{
		ClosePopUp();
	}

	public void OnFacebookLoginResult(int responseCode, string responseText)
	{
		Log.DebugOut(String.Format("LoginToSharePopUp::OnFacebookLoginResult - code = {0}; text = {1}", responseCode, responseText));
		
		// Re-Enable the Buttons
		SetButtonEnableStates(true);
		
		// Check for a response of 200 and we succeeded to login
		if (responseCode == OnlineDefs.RequestStatus.Success)
		{
			// Close this popup and bring up the postscore popup
			ClosePopUp();
			// Any response other than Success leaves this popup open with its buttons enabled
			// again, so the player can retry or close.
			MenuScene.Instance.CreatePopup("Popups/SharePopUp");
		}
	}

	/// <summary>
	/// Child sprites are tinted by hand, skipping the button's own sprite, and enabling restores
	/// the default color.
	/// </summary>
	private void SetButtonEnableStates(bool enable)
	{
		if (m_Buttons != null)
		{
			foreach (UIButton button in m_Buttons)
			{
				if (button != null)
				{
					button.isEnabled = enable;

					UISprite[] sprites = button.GetComponentsInChildren<UISprite>();

					if (sprites != null && sprites.Length > 0)
					{
						foreach (UISprite sprite in sprites)
						{
							if (sprite != null &&
								sprite.gameObject != null &&
								sprite.gameObject != button.gameObject)
							{
								sprite.color = enable ? button.defaultColor : button.disabledColor;
							}
						}
					}

				}
			}
		}
	}
	
	private void ClosePopUp()
	{
		MenuScene.Instance.RemoveTopPopup();
	}
}
