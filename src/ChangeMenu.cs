/*
 * Gives UI buttons menu and popup navigation actions that forward to the MenuScene singleton, and
 * each action does nothing when no MenuScene exists. The menu and popup names come from inspector
 * fields and are passed on as prefab names.
 */
using UnityEngine;

[AddComponentMenu("Flockers/Frontend/Navigation/Change Menu")]
public class ChangeMenu : MonoBehaviour
{
	[Header("Menus")]
	[Tooltip("This is the name of the menu prefab that will be loaded")]
	public string menuName;
	
	[Header("Popups")]
	[Tooltip("This is the name of the popup prefab that will be created")]
	public string popupToCreate;
	
	void Start()
	{
		
	}

	// Change Menu will load a prefab
	public void ChangeTheMenu()
	{
		// An empty menu name leaves the current menu as it is.
		if (menuName.Length > 0)
		{
			if (MenuScene.Exists()){
				MenuScene.Instance.CreateMenu(menuName, false);
			}
		}
	}

	/// <summary>
	/// Same as ChangeTheMenu, but passes true as the second CreateMenu argument.
	/// </summary>
	public void ChangeTheMenuExclusive()
	{
		if (menuName.Length > 0)
		{
			if (MenuScene.Exists()){
				MenuScene.Instance.CreateMenu(menuName, true);
			}
		}
	}
	
	// Tell the frontend to go back a screen
	public void Back()
	{
		if (MenuScene.Exists()){
			MenuScene.Instance.Back();
		}
	}
	
	public void CreatePopup()
	{
		if (popupToCreate.Length > 0)
		{
			if (MenuScene.Exists()){
				MenuScene.Instance.CreatePopup(popupToCreate, false);
			}
		}
	}
	
	public void RemoveTopPopup()
	{
		if (MenuScene.Exists()){
			MenuScene.Instance.RemoveTopPopup();
		}
	}
	
	public void RemoveAllPopup()
	{
		if (MenuScene.Exists()){
			MenuScene.Instance.RemoveAllPopups();
		}
	}
}
