/*
 * Two-state button that shows one of two sprite names on its child UISprite and as the child
 * UIButton's normal sprite. m_IsOn holds the state: ToggleState and SetState change it and the
 * sprite, SetActive changes only the state.
 */
using UnityEngine;

public class ToggleButton : MonoBehaviour 
{
	public string m_SpriteName_On;
	public string m_SpriteName_Off;
	
	UISprite sprite;	
	UIButton button;
	bool m_IsOn;

	// Use this for initialization
	void Start () 
	{
		sprite = this.GetComponentInChildren<UISprite>();
		button = this.GetComponentInChildren<UIButton>();
		
		// State set before Start could not change the sprite, since the references were not yet
		// found; this shows the sprite that matches it.
		if( m_IsOn )
		{
			SetSprite( m_SpriteName_On );
		}
		else
		{
			SetSprite( m_SpriteName_Off );
		}
	}
	
	public void ToggleState() 
	{
		if( m_IsOn )
		{
			SetSprite( m_SpriteName_Off );
		}
		else
		{
			SetSprite( m_SpriteName_On );
		}
		m_IsOn = !m_IsOn;
	}
	
	public bool IsEnabled()
	{
		return m_IsOn;
	}
	
	/// <summary>
	/// Sets only the state, so the sprite keeps showing the old one until the next ToggleState or
	/// SetState.
	/// </summary>
	public void SetActive( bool bActive )
	{
		m_IsOn = bActive;
	}

	public void SetState( bool bState )
	{
		if( bState )
		{
			m_IsOn = true;
			SetSprite( m_SpriteName_On );
		}
		else
		{
			m_IsOn = false;
			SetSprite( m_SpriteName_Off );
		}
	}

	void SetSprite( string newSpriteName )
	{
		// If either child is missing the sprite is left alone, though the state still changes.
		if( sprite != null && button != null )
		{
			sprite.spriteName = newSpriteName;
			button.normalSprite = newSpriteName;
		}
	}
}
