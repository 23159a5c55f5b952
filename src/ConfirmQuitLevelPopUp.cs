/*
 * Popup whose close and quit actions both just remove the top popup from MenuScene.
 */
using UnityEngine;

public class ConfirmQuitLevelPopUp : MonoBehaviour
{
	void Start ()
	{
	}
	
	public void OnClose()
	{
		ClosePopUp();
	}

	public void QuitLevel()
	{
		ClosePopUp();
	}

	private void ClosePopUp()
	{
		MenuScene.Instance.RemoveTopPopup();
	}
}
