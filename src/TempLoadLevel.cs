/*
 * Pages a fixed set of level buttons over scene indices 2 to 61. Each page assigns consecutive
 * scenes to its buttons, hides buttons past the last scene, and labels each as a group and a
 * position in blocks of nine.
 */
using UnityEngine;

public class TempLoadLevel : MonoBehaviour
{
	private TempMyLevel[] m_LevelButtons;

	private int m_PageNum;
	
	private int m_SceneMin = 2;
	
	private int m_SceneMax = 61;
	
	void Start()
	{
		m_LevelButtons = gameObject.GetComponentsInChildren<TempMyLevel>( true );
		
		SetUpLevelButtons();
	}
	
	public void NextPage()
	{
		int totalLevels = m_SceneMax - m_SceneMin + 1;
		
		// Worked example: 60 scenes over 16 buttons gives 3 full pages plus one partial page, so 4
		// pages with a last page index of 3.
		int numPages = totalLevels / m_LevelButtons.Length;
		
		if ( totalLevels % m_LevelButtons.Length != 0 )
		{
			 numPages += 1;
		}
		
		m_PageNum = Mathf.Min( ( m_PageNum + 1 ), numPages - 1 );
		
		SetUpLevelButtons();
	}
	
	public void PreviousPage()
	{
		m_PageNum = Mathf.Max( ( m_PageNum - 1 ), 0 );
		
		SetUpLevelButtons();
	}
	
	
	private void SetUpLevelButtons()
	{		
		int buttonNum = 0;
		
		foreach( TempMyLevel myLevelButton in m_LevelButtons )
		{
			int sceneNum = ( m_SceneMin + ( m_PageNum * m_LevelButtons.Length ) ) + ( buttonNum );
			
			if ( sceneNum <= m_SceneMax )
			{
				myLevelButton.gameObject.SetActive( true );
				
				myLevelButton.SetMyLevelNumber( sceneNum );
				
				// Worked examples: scene 2 is "Level 1-1" and scene 12 is "Level 2-2". Scenes 56
				// to 61 fall in group 7, which is relabelled by position with an H suffix, so
				// scene 56 is "Level 1-H".
				int groupNumber = ( ( sceneNum - m_SceneMin ) / 9 ) + 1;
				
				int levelNumber = ( ( sceneNum - m_SceneMin ) % 9 ) + 1;
				
				myLevelButton.SetMyLevelName( "Level " + groupNumber + "-" + levelNumber );
				
				if ( groupNumber == 7 )
				{
					myLevelButton.SetMyLevelName( "Level " + levelNumber + "-H");
				}
			}
			else
			{
				myLevelButton.gameObject.SetActive( false );
			}
			
			++buttonNum;
		}
	}
}
