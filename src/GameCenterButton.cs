/*
 * Menu button variant whose press does nothing. OpenAchievements shows achievements when the
 * player is authenticated and asks for re-authentication otherwise.
 */
using UnityEngine;

public class GameCenterButton : DefaultMenuButton
{
	[Header("Android Icon")]
	public UISprite m_IconSprite = null;
	
	public UISprite m_AndroidIconSprite = null;
	
	protected override void Awake()
	{
		base.Awake();
		
		// When both sprites are assigned, the Android icon replaces the default one.
		if(m_IconSprite != null && m_AndroidIconSprite != null)
		{
                m_IconSprite.gameObject.SetActive(false);
                m_AndroidIconSprite.gameObject.SetActive(true);
		}
	}
	
	private void Update()
	{
	}
	
	public override void OnButtonPress ()
	{
		// Do nothing - this is no longer used
	}

	public void OpenAchievements()
	{
		if(GameCenterMan.Instance.IsPlayerAuthenticated())
		{
			GameCenterMan.ShowAchievements();
		}
		else
		{
			GameCenterMan.Instance.ReAuthenticate();
		}
	}
}
