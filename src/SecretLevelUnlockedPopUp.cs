/*
 * Shows a level's unlock image in a popup: Start loads the sprite named at the static
 * levelToDisplay index into the UI2DSprite on SpriteObject, and closing reports that level as
 * seen, unloads the sprite and removes the top popup.
 */
using UnityEngine;

public class SecretLevelUnlockedPopUp : MonoBehaviour 
{
	/// <summary>
	/// Must be set before the popup's Start runs; -1 or any index past UnlockImageNames loads no
	/// image.
	/// </summary>
	public static int levelToDisplay = -1;

	public string[] UnlockImageNames;
	public GameObject SpriteObject;

	Sprite loadedSprite;

	// Use this for initialization
	void Start () 
	{
		loadedSprite = null;

		if (levelToDisplay >= 0 && levelToDisplay < UnlockImageNames.Length)
			loadedSprite = Resources.Load<Sprite>(UnlockImageNames[levelToDisplay]);

		if (loadedSprite != null && SpriteObject != null)
		{
			UI2DSprite uiSprite = SpriteObject.GetComponent<UI2DSprite>();
			
			if (uiSprite != null)
			{
				uiSprite.sprite2D = loadedSprite;
			}
		}
	}
	
	//
	// For the Close (Okay) button selection
	//
	public void OnClose() 
	{
		ClosePopUp();
	}
	
	
	void ClosePopUp()
	{
		if(PlayerProgressMan.Instance != null)
		{
			PlayerProgressMan.Instance.SecretUnlockPopUpSeen(levelToDisplay);
		}

		// unload the image
		if (loadedSprite != null)
			Resources.UnloadAsset(loadedSprite);

		MenuScene.Instance.RemoveTopPopup();
	}
}
