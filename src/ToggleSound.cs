/*
 * Toggles sound effects through the music player on each click.
 */
using UnityEngine;

public class ToggleSound : MonoBehaviour 
{	
	void OnClick() 
	{
		MusicPlayerMan.Instance.ToggleSound();
	}
}
