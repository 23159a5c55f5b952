/*
 * Tracks which page of a horizontally scrolled panel is in view and fills the matching pip. It
 * plays the object's audio clip when the page changes. Closing, or pressing back, goes to the
 * options menu: through the pause menu when in game, or by creating the options screen otherwise.
 */
using UnityEngine;

public class HowToPlayMenu : MonoBehaviour, MenuScene.IBackButton {
	private PauseGame		m_PauseMenu;
	public UIDragScrollView[]	m_Pages;
	private int			m_CurrentPage;
	public  UI2DSprite[]	m_Pips;
	public  Sprite			m_ActiveSprite,m_InactiveSprite;
	public  UIPanel		m_ScrollPanel;
	private float			m_LastPanelXPos;
	private float			m_PageWidth = 800f;

	//-------------------------------
	private void Awake() {
		if ( (FrontendMan.Instance != null) && ( FrontendMan.Instance.AreWeInGame() ) )
		{
			// The pause menu is looked up only in game, which is the only case in which OnClose
			// uses it.
			m_PauseMenu = (PauseGame)FindObjectOfType( typeof( PauseGame ) );
		}
	}

	//-------------------------------
	void Start(){
		SetPipActive(m_CurrentPage,true);
	}

	//-------------------------------
	void Update(){
		RecalculateCenterChild();
	}

	//-------------------------------
	public void OnClose(){
		if(FrontendMan.Instance.AreWeInGame())
		{
			if(m_PauseMenu != null)
			{
				m_PauseMenu.OptionsMenu();
			}
		}
		else
		{
			if (MenuScene.Exists())
			{
				MenuScene.Instance.CreateMenu("Menus/OptionsScreen",true);
			}
		}
	}

	//-------------------------------
	public void OnBackButton()
	{
		OnClose();
	}
	
	//-------------------------------
	private void RecalculateCenterChild(){
		float panelX = m_ScrollPanel.transform.localPosition.x;

		// Pages are rescanned only after the panel has moved.
		if(m_LastPanelXPos != panelX){
			for(int i=0;i<m_Pages.Length;i++){
				// The panel position is negated to compare it with page positions. For example,
				// with pages at x 0, 800 and 1600, a panel x of -820 gives a diff of 20 for page
				// 1.
				float diff = Mathf.Abs(m_Pages[i].transform.localPosition.x - panelX*-1);
				// The page within half a page width of the view is treated as the current page.
				if (diff < m_PageWidth * 0.5f) {
					if(i != m_CurrentPage) {
						SetPipActive(m_CurrentPage,false);
						SetPipActive(i,true);
						m_CurrentPage = i;
						if(audio != null && audio.clip != null)
							audio.Play();
					}
					break;
				}
			}
			m_LastPanelXPos = panelX;
		}
	}

	//-------------------------------
	private void SetPipActive(int index, bool active){
		// Clamping sends page indexes beyond the pips to the first or last pip.
		int in_index = Mathf.Clamp(index, 0, m_Pips.Length - 1);
		m_Pips[in_index].sprite2D = active?m_ActiveSprite:m_InactiveSprite;
	}
}
