/*
 * Holds a scene build index for one level button, shows a caption on its child label, and loads
 * that scene by index when clicked.
 */
using UnityEngine;

public class TempMyLevel : MonoBehaviour
{
	private int levelNumber;

	public int GetMyLevelNumber()
	{
		return levelNumber;
	}
	
	public void SetMyLevelNumber( int iLevelNumber )
	{
		levelNumber = iLevelNumber;
	}
	
	public void SetMyLevelName( string name )
	{
		UILabel label = GetComponentInChildren<UILabel>();
		
		if ( label != null )
		{
			label.text = name;
		}
	}
	
	public void OnClicked()
	{
		Application.LoadLevel( levelNumber );
	}
}
