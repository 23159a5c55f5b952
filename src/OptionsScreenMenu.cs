using UnityEngine;

public class OptionsScreenMenu : MonoBehaviour
{
    /// <summary>
    /// Stays null out of game, where the how-to-play screen is pushed as a menu instead.
    /// </summary>
    private PauseGame m_PauseMenu;  // only used when in game. In game reuses the same screens for simple maintenance
	
	#region Core Functions 
	void Awake()
	{
		// If in game - find the pause menu object.
		if( FrontendMan.Instance.AreWeInGame() )
		{
	    	// Looked up once in Awake, so a PauseGame created later is not picked up.
	    	m_PauseMenu = GameObject.FindObjectOfType<PauseGame>();
		}
	}
	#endregion 
	
	#region Button Handlers
	public void OnHowToPlay() 
	{
		if( FrontendMan.Instance.AreWeInGame() ) 
		{
			if(m_PauseMenu != null)
			{
				m_PauseMenu.HowToPlayMenu();
	            AnalyticsHelper.RegisterHowToPlayVisited(true);
			}
		}else
		{
			//Create the popup
			if(MenuScene.Exists())
			{
				MenuScene.Instance.CreateMenu("Menus/HowToPlayScreen", true);
	            AnalyticsHelper.RegisterHowToPlayVisited(false);
			}
		}
	}
	#endregion 
}
