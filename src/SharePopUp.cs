/*
 * Shows pending shares from ShareMan one at a time in a pop-up, filling an optional sprite,
 * description and reward label. Start shows the first share or closes at once; OnClose advances to
 * the next share and closes when none remain. Sharing to Facebook disables both buttons until the
 * completion callback, which re-enables them and shows the share it is given or closes the pop-up.
 */
using UnityEngine;
using FocusGroupEnums;

/// <summary>
/// A generic share pop-up 
/// </summary>
public class SharePopUp : MonoBehaviour
{
	public UISprite m_ShareSprite;
	public UILabel m_ShareDesc;
	public UILabel m_RewardValueLabel;
	public UIButton m_ShareButton;
	public UIButton m_CloseButton;
	
	void Start() 
	{
		ShareMan.ShareInfo? currentShare = ShareMan.Instance.GetFirstShare();
		if (currentShare != null)
		{
			DisplayShare(currentShare);
		}
		else 
		{
			Log.ErrorOut("Share Pop-up should NOT have been displayed as there is nothing to share");
			ClosePopUp();
		}
	}
	
	void DisplayShare(ShareMan.ShareInfo? share)
	{
		if(share != null) 
		{
			if (m_ShareSprite != null)
			{
				m_ShareSprite.spriteName = share.Value.m_SpriteName;
			}
			if (m_ShareDesc != null)
			{
				m_ShareDesc.text = share.Value.m_Description;
			}			
			if (m_RewardValueLabel != null)
			{
				m_RewardValueLabel.text = share.Value.m_RewardAmount.ToString();
			}
		}

	}
	
	void ClosePopUp()
	{
		MenuScene.Instance.RemoveTopPopup();	
	}

	
	public void OnClose()
	{
		ShareMan.ShareInfo? nextShare = ShareMan.Instance.GetNextShare();
		
		if(nextShare != null)
		{
			DisplayShare(nextShare);
		}
		else
		{
			ClosePopUp();
		}
	}
	
	void SetButtonEnabledState(UIButton button, bool enabled)
	{
		if (button != null)
		{
			button.isEnabled = enabled;
			
			UIWidget[] widgets = button.GetComponentsInChildren<UIWidget>();
			
			if(widgets != null && widgets.Length > 0)
			{
				foreach(UIWidget widget in widgets)
				{
					// The button's own object is skipped, and each child widget gets the button's
					// default or disabled colour to match the enabled state.
					if(widget != null && widget.gameObject != null && widget.gameObject != button.gameObject)
					{
						widget.color = (enabled) ? button.defaultColor : button.disabledColor;
					}
				}
			}
		}
	}
	
	public void OnShareToFacebook()
	{
		SetButtonEnabledState(m_ShareButton, false);
		SetButtonEnabledState(m_CloseButton, false);
		
		// Both buttons stay disabled until OnShareToFacebookComplete runs, so the share cannot be
		// started twice or the pop-up closed mid-share.
		ShareMan.Instance.ShareCurrentToFacebook(OnShareToFacebookComplete);
	}
	
	public void OnShareToFacebookComplete(bool success, ShareMan.ShareInfo? currentShare) 
	{
		Log.DebugOut("SharePopUp::OnShareToFacebookComplete - share " + (success ? " successful" : " failed"));
		
		SetButtonEnabledState(m_ShareButton, true);
		SetButtonEnabledState(m_CloseButton, true);
		
		{
			if (currentShare != null)
			{
				DisplayShare(currentShare);
			}
			else
			{
				ClosePopUp();
			}
		}
	}

}
