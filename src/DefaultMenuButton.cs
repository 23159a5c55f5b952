/*
 * Menu tab button that swaps its UIButton normal sprite between a highlighted sprite and its
 * original one, and opens a menu when pressed. Awake caches the widget size and the starting
 * sprite so that unhighlighting can restore both. A press reports the button's type to its
 * DefaultMenuButtons container, which chooses the highlighted button.
 */
using UnityEngine;

public class DefaultMenuButton : MonoBehaviour
{
	public DefaultMenuButtons m_ButtonContainer = null;
	public string m_MenuName = string.Empty;
	public string m_HighlightedSpriteName = string.Empty;
	private string m_UnhighlightedSpriteName = string.Empty;
	[System.Serializable]
	public enum ButtonType
	{
		Unknown = 0,
		Play,
		Rewards,
		GameCenter,
		Settings,
		Shop,
	}
	public ButtonType m_ButtonType = ButtonType.Unknown; 
	public ButtonClickEffect m_ClickedEffect = null;
	public UITweener m_HighlightTween = null;
	private UIWidget m_Widget = null;
	private int m_WidgetWidth;
	private int m_WidgetHeight;
	protected UIButton m_Button = null;

	protected virtual void Awake()
	{
		m_Widget = GetComponent<UIWidget>();
		m_Button = GetComponent<UIButton>();
		
		if(m_Widget != null)
		{
			m_WidgetWidth = m_Widget.width;
			m_WidgetHeight = m_Widget.height;
		}

		if(m_Button != null)
		{
			// The sprite set in the editor becomes the unhighlighted sprite that SetHighlight
			// restores.
			m_UnhighlightedSpriteName = m_Button.normalSprite;
		}
	}

	private void Start()
	{
		m_Widget.MarkAsChanged();
		m_Widget.ResetAndUpdateAnchors();
	}

	public void SetHighlight(bool highlightOn)
	{
		if(m_Button != null)
		{
			if(highlightOn && string.IsNullOrEmpty(m_HighlightedSpriteName) == false)
			{
				// The tween plays only when the sprite changes into the highlighted one, so
				// repeated highlight calls don't restart it.
				if(m_Button.normalSprite != m_HighlightedSpriteName && m_HighlightTween != null)
				{
					m_HighlightTween.PlayForward();
				}
				
				m_Button.normalSprite = m_HighlightedSpriteName;
			}

			if(highlightOn == false && string.IsNullOrEmpty(m_UnhighlightedSpriteName) == false)
			{
				m_Button.normalSprite = m_UnhighlightedSpriteName;

				if(m_HighlightTween != null)
				{
					// Stopping the tween and resetting the scale to one undoes any scaling the
					// highlight tween left.
					m_HighlightTween.style = UITweener.Style.Once;
					m_HighlightTween.ResetToBeginning();
					m_HighlightTween.enabled = false;

					gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
				}
			}
		}

		// Check for UISprite
		if(m_Widget != null)
		{
			// Restores the size cached in Awake.
			m_Widget.width = m_WidgetWidth;
			m_Widget.height = m_WidgetHeight;
			m_Widget.MarkAsChanged();
			m_Widget.ResetAndUpdateAnchors();
		}
	}

	public virtual void OnButtonPress()
	{
		// The click effect plays only when the button isn't already highlighted.
		if(m_Button.normalSprite != m_HighlightedSpriteName && m_ClickedEffect != null)
		{
			m_ClickedEffect.PlayEffect();
		}
		
		if(string.IsNullOrEmpty(m_MenuName) == false && MenuScene.Exists())
		{
			MenuScene.Instance.CreateMenu(m_MenuName, true);
		}

		if(m_ButtonContainer != null)
		{
			m_ButtonContainer.ActivateButton(m_ButtonType);
		}
	}
}
