/*
 * Popup whose close button removes the top popup from MenuScene.
 */
using UnityEngine;

public class ConnectionSuccessPopUp : MonoBehaviour
{
	void Start ()
	{
	}
	
	public void OnClose()
	{
		ClosePopUp();
	}

	private void ClosePopUp()
	{
		MenuScene.Instance.RemoveTopPopup();
	}
}
