/*
 * Toggles music through the music player on each click.
 */
using UnityEngine;

public class ToggleMusic : MonoBehaviour 
{	
	void OnClick() 
	{
		MusicPlayerMan.Instance.ToggleMusic();
	}
}
