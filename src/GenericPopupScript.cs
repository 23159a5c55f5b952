/*
 * Configurable popup with a title, a body and either yes/no buttons or a single okay button. The
 * caller sets the text, style, callbacks and close flags. Each button press first removes the top
 * popup if that button's close flag is set, then runs its callback. The cross and back buttons act
 * as yes for the okay style and as no otherwise.
 */
using UnityEngine;

public class GenericPopupScript : MonoBehaviour, MenuScene.IBackButton
{
	public delegate void ButtonCallback();

	public enum PopupStyle
	{
		YesNo = 0,
		Okay,
	}
	private PopupStyle m_Style = PopupStyle.YesNo;
	public UILabel m_TitleLabel;
	public UILabel m_BodyLabel;
	public UIGrid m_ButtonGrid;
	public UIButton m_YesButton;
	public UIButton m_NoButton;
	public UIButton m_OkayButton;
	private ButtonCallback m_YesCallback = null;
	private ButtonCallback m_NoCallback = null;
	public enum CloseFlags : uint
	{
        None = (0 << 0),
		YesButton = ( 1 << 0 ),
		NoButton = ( 1 << 1 ),
	}
	FlagsHelper m_CloseFlags= new FlagsHelper();

	public void SetTitleText(string title)
	{
		m_TitleLabel.text = title;
	}
	
	public void SetBodyText(string body)
	{
		m_BodyLabel.text = body;
	}

	public PopupStyle GetStyle()
	{
		return m_Style;
	}
	
	public void SetPopupStyle(PopupStyle style)
	{
		m_Style = style;
		
		if(style == PopupStyle.YesNo)
		{
			// Hides the buttons the style doesn't use, then repositions the grid so the remaining
			// buttons are laid out again.
			NGUITools.SetActive(m_OkayButton.gameObject, false);
		}
		else
		{
			NGUITools.SetActive(m_YesButton.gameObject, false);
			NGUITools.SetActive(m_NoButton.gameObject, false);
		}

		m_ButtonGrid.Reposition();
	}
		
	public void SetCallbacks(ButtonCallback yesCallback, ButtonCallback noCallback)
	{
		// A null callback leaves any earlier callback in place.
		if(yesCallback != null)
		{
			m_YesCallback = yesCallback;
		}
		
		if(noCallback != null)
		{
			m_NoCallback = noCallback;
		}
	}
	
	public void SetCloseFlags(CloseFlags flags)
	{
		m_CloseFlags.SetFlag((uint)flags);		
	}
	
	public void OnYesButton()
	{
		if(m_CloseFlags.IsFlagSet((uint)CloseFlags.YesButton))
		{
			ClosePopUp();	
		}
		
		if(m_YesCallback != null)
		{
			m_YesCallback();
		}
	}
	
	public void OnNoButton()
	{
		if(m_CloseFlags.IsFlagSet((uint)CloseFlags.NoButton))
		{
			ClosePopUp();	
		}

		if(m_NoCallback != null)
		{
			m_NoCallback();
		}
	}
	
	public void OnCrossButton()
	{
		if(m_Style == PopupStyle.Okay)
		{
			OnYesButton();
		}
		else
		{
			OnNoButton();
		}
	}
	
	private void ClosePopUp()
	{
		MenuScene.Instance.RemoveTopPopup();
	}

	public void OnBackButton()
	{
		OnCrossButton();
	}
}
