using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// MenuScene
/// </summary>
[AddComponentMenu("Flockers/Frontend/Controller/Menu Base")]
public class MenuScene : MonoBehaviour {
    /// <summary>
    /// Named anchor points a popup or panel can be attached to; SetObjectsAchor maps each value to
    /// one of the serialized transforms below.
    /// </summary>
    public enum AttatchTo {
        FullScreen,
        FullScreenSafe,
        CenterScreen,
        CenterScreenSafe
    }
    /// <summary>
    /// Implemented by a script on a popup or menu root to take over the back button; when present,
    /// the popup or menu is not closed automatically.
    /// </summary>
    public interface IBackButton {
        void OnBackButton();
    }
    public struct MenuList {
        public string PrefabName;
        public GameObject PrefabObject;
    }
    /// <summary>
    /// A struct, so changing a field on a list element means copying it out and writing it back, as
    /// DestroyPopup does.
    /// </summary>
    public struct PopupList {
        public string PrefabName;
        public GameObject PrefabObject;
		public int Depth;
		public int ID;
    }

#region Statics
	/// <summary>
	/// Static and only ever incremented, so popup IDs stay unique across every MenuScene and are
	/// never reused.
	/// </summary>
	private static int ms_UniquePopupID;
	public static bool inGameMenus = false;
	/// <summary>
	/// Read once in Start; empty names are skipped, and each entry is pushed non-exclusively in
	/// order.
	/// </summary>
	public static string[] startingMenus = null;
    public GameObject inputBlocker;

    private static MenuScene m_Instance = null;
    public static MenuScene Instance
    {
        get
        {
            return m_Instance;
        }
	}
	
	//Method to allow other scripts to know if we exist
	public static bool Exists() {
		return (Instance != null);	
	}
#endregion
	
#region Serialized Fields
	public Transform FullScreenTransform;
	public Transform FullScreenSafeTransform;
	public Transform CenterScreenTransform;
	public Transform CenterScreenSafeTransform;
	
#endregion
	
#region Core Unity Functions
	void Start() {
        // just in case the editor was messing with things.
        if (inputBlocker != null)
        {
            inputBlocker.SetActive(false);
        }
		if(FrontendMan.Instance != null) {
			//Force a menu state
			FrontendMan.Instance.SetInGameState(inGameMenus);
			
			//Create initial menus, if we're given them
			if(startingMenus != null) {
				foreach(string eachMenu in startingMenus) {
					if(eachMenu.Length > 0) {
						CreateMenu(eachMenu, false);
					}
				}
			}
		}
        if (Camera.main != null)
        {
            int current = Camera.main.cullingMask;
            // Clears this object's layer from the main camera so the menu is drawn only by its own
            // UI camera, not twice.
            int excludeMask = ~(1 << gameObject.layer);

            int newMask = current & excludeMask;

            Camera.main.cullingMask = newMask;
        }
	}
	
	void Awake() {
		// Keep only the first instance; any later MenuScene destroys its whole game object.
		if(m_Instance == null) {
			m_Instance = this;
		} else {
			Log.ErrorOut("ERROR: More than one MenuScene attempted");
			UnityEngine.Object.Destroy(gameObject);
		}
	}

    private void Update()
    {
        AndroidBackButtonUpdate();
    }

    private Rect buttonPosition = new Rect(0, 0, 1, 1);
    /// <summary>
    /// Draws an invisible one-pixel IMGUI button every frame; nothing reads its result.
    /// </summary>
    void OnGUI()
    {
        GUI.backgroundColor = Color.clear;
        GUI.Button(buttonPosition, string.Empty);
    }

#endregion
	
#region Menus
    /// <summary>
    /// Popups are cleared first so none are left pointing at the menu being destroyed.
    /// </summary>
    public void Back() {
		if(m_CurrentMenuIndex >= 0) {
			RemoveAllPopups();
	        DestoryTopMenu();
	        ActivateTopMenu();
		}
	}

    /// <summary>
    /// Exclusive: trims the stack down to just this menu if it is at the bottom, otherwise clears
    /// everything and pushes it fresh. Non-exclusive: if the menu is already stacked, pops back to
    /// it instead of creating a duplicate.
    /// </summary>
    public void CreateMenu(string menuPrefabName, bool bExclusive) {
		RemoveAllPopups();
		if(bExclusive) {
			//Find the first entry of this menu, and then delete everything
			//Upto, but not including, that menu
			while(m_Menus.Count > 0 && (m_Menus[0].PrefabName != menuPrefabName))
			{
				DestoryMenuByIndex(0);
			}
			// Reached with the matching menu at index 0, or with the stack empty if there was no
			// match.
			while(m_Menus.Count > 1)
			{
				DestoryMenuByIndex(1);
			}
			if(m_Menus.Count == 1)
			{
				ActivateTopMenu();
				return; // We're done - the menu was already gone
			}
		} else {
			//It not Exclusive, then don't destroy, just find if it's in our stack, and go back to it
			for(int i = 0; i < m_Menus.Count; ++i) {
				if(m_Menus[i].PrefabName == menuPrefabName) {
					while(m_Menus.Count > i + 1) {
						DestoryTopMenu();
					}
					ActivateTopMenu();
					return;
				}
			}
		}
		
        MenuList menuListItem = new MenuList();
        menuListItem.PrefabName = menuPrefabName;
		
		//HACK! This is because the map is not setup as a prefab!
		if(menuPrefabName == "Menus/MapScreen" && MapMan.instance != null) {
			// The map screen is an existing object owned by MapMan, so it is reparented here
			// rather than instantiated, and only hidden again on removal.
			menuListItem.PrefabObject = MapMan.instance.GetMenu();
			if(menuListItem.PrefabObject == null) {
				Log.ErrorOut("ERROR:CreateMenu: could not Get the MapScreen");
				return;			
			}
			MapMan.instance.SetMenuParent(gameObject);
		} else {
	        GameObject objPrefab = Resources.Load(menuPrefabName, typeof(GameObject)) as GameObject;
			if(objPrefab == null) {
				Log.ErrorOut("ERROR:CreateMenu: could not create prefab (" + menuPrefabName + ")");
				return;
			}
			
			menuListItem.PrefabObject = NGUITools.AddChild(gameObject, objPrefab);
			if(menuListItem.PrefabObject == null) {
				Log.ErrorOut("ERROR:CreateMenu: could not AddChild prefab (" + menuPrefabName + ")");
				return;
			}
		}

        // Assumes the menu root carries a UIWidget; a root without one throws here.
        menuListItem.PrefabObject.GetComponent<UIWidget>().transform.localPosition = Vector3.zero;
        // Menus sit at depth 2, below popups, which start at 10.
        menuListItem.PrefabObject.GetComponent<UIWidget>().depth = 2;

        m_Menus.Add(menuListItem);

        ActivateTopMenu();
    }
	void DestoryTopMenu() {
		if(m_Menus.Count > 0) {
			DestoryMenuByIndex(m_Menus.Count - 1);
		}
	}

    void DestoryMenuByIndex(int iIndex) {
		if(iIndex >= 0 && iIndex < m_Menus.Count) {
			// The map screen is handed back to MapMan and deactivated, never destroyed, so it can
			// be reused.
			if(m_Menus[iIndex].PrefabName == "Menus/MapScreen" && MapMan.instance != null) {
				MapMan.instance.SetMenuParent(MapMan.instance.gameObject);
				m_Menus[iIndex].PrefabObject.SetActive(false);
			} else {
	            UnityEngine.Object.Destroy(m_Menus[iIndex].PrefabObject);
			}
			
			m_Menus.RemoveAt(iIndex);
		    
		    // Keeps m_CurrentMenuIndex pointing at the same menu after a removal at or below it;
		    // it reaches -1 once the stack is empty.
		    if(iIndex <= m_CurrentMenuIndex) {
		        m_CurrentMenuIndex--;
		    }

            if (inputBlocker != null && inGameMenus && m_Menus.Count == 0)
            {
                inputBlocker.SetActive(false);
            }
		}
	}
	
	void DeactivateMenu(int iIndex) {
		if(iIndex >= m_Menus.Count) {
			Log.ErrorOut("ERROR:DeactivateMenu: No menu at index " + iIndex.ToString() + ", only " + m_Menus.Count.ToString() + " menus");
			return;	
		}
		
		if(m_Menus[iIndex].PrefabObject != null)
		{
            m_Menus[iIndex].PrefabObject.SetActive(false);
            if (inputBlocker != null && inGameMenus)
            {
                inputBlocker.SetActive(false);
            }
		}
	}

	void ActivateTopMenu() {
		
		// Hides the previously active menu only when it is no longer the top; if it already is the
		// top it stays active.
		if(m_CurrentMenuIndex >= 0 && m_CurrentMenuIndex < m_Menus.Count - 1) {
			DeactivateMenu(m_CurrentMenuIndex);
		}
		
		m_CurrentMenuIndex = m_Menus.Count - 1;
		
		if(m_CurrentMenuIndex >= 0) {
			if(m_Menus[m_CurrentMenuIndex].PrefabObject != null) {
				m_Menus[m_CurrentMenuIndex].PrefabObject.SetActive(true);
                if (inputBlocker != null && inGameMenus)
                {
                    inputBlocker.SetActive(true);
                }
			}
		}
	}
#endregion	
	
#region Hiding
	/// <summary>
	/// Hideables are hidden while any live popup is on the list and shown otherwise; they are
	/// toggled only when that state changes.
	/// </summary>
	void UpdateHideState() {
		bool shouldBeHidden = false;
		foreach(PopupList eachPopup in m_ActivePopups) {
			if(eachPopup.PrefabObject != null) {
				shouldBeHidden = true;
				break;	
			}
		}
		
		if(shouldBeHidden != m_CurrentlyHiding) {
			m_CurrentlyHiding = shouldBeHidden;
			if(m_CurrentlyHiding) {
				HideHideables();
			} else {
				ShowHideables();
			}
		}
	}	
	
	public void HideHideables() {
		// Make sure we have a panel to hide
		if(m_CurrentMenuIndex < 0) {
			return;
		}
        // If we don't have a PrefabObject then don't hide 
        // The current panel must be mid-destory
		if (m_Menus[m_CurrentMenuIndex].PrefabObject == null)
		{
			return;
		}
		
		// Includes inactive children, so HidePanels under hidden menus are toggled as well.
		HidePanel[] hideables = gameObject.GetComponentsInChildren<HidePanel>(true);
		foreach(HidePanel eachHideable in hideables) {
			eachHideable.Hide();
		}
	}
	public void ShowHideables() {
		// Make sure we have a panel to hide
		if(m_CurrentMenuIndex < 0) {
			return;
		}
		// If we don't have a PrefabObject then don't hide 
		// The current panel must be mid-destory
		if (m_Menus[m_CurrentMenuIndex].PrefabObject == null) 
		{
			return;
		}

		HidePanel[] hideables = gameObject.GetComponentsInChildren<HidePanel>(true);
		foreach(HidePanel eachHideable in hideables) {
			eachHideable.Show();
		}
	}
#endregion
	
#region Queries
	public static bool IsAScreenActive() {
		//No instance of us in the world, so no menu - return false.
		if(Exists() == false) return false;
		
		//If we have any menus with GameObjects, then we are in a menu
		if(Instance.m_CurrentMenuIndex >= 0) {
			// Assumes the current menu still has an object; if it was destroyed this throws
			// instead of returning false.
			if(Instance.m_Menus[Instance.m_CurrentMenuIndex].PrefabObject.activeSelf) {
				return true;
			}
		}
		return false;
    }

	public static bool IsAPopupActive() {
		//No instance of us in the world, so no menu - return false.
		if(Exists() == false) return false;
		
		//If we have any menus with GameObjects, then we are in a menu
		if(Instance.m_ActivePopups.Count == 0) {
			// Counts every entry, including ones already emptied by DestroyPopup.
			return false;
		}
		return true;
	}
     #endregion
	
#region Popup Management
	/// <summary>
	/// Returns the new popup's ID, or -1 if the prefab could not be loaded or added. Each popup
	/// stacks one depth above the last: 10, 11, 12 and so on.
	/// </summary>
	public int CreatePopup(string popupPrefabName, bool hideHidables = false) {
        GameObject objPrefab = Resources.Load(popupPrefabName, typeof(GameObject)) as GameObject;
		if(objPrefab == null) {
			Log.ErrorOut("ERROR:CreatePopup: could not create prefab (" + popupPrefabName + ")");
			return -1;
		}

        PopupList popupListItem = new PopupList();
        popupListItem.PrefabName = popupPrefabName;
		popupListItem.PrefabObject = NGUITools.AddChild(gameObject, objPrefab);
        popupListItem.Depth = 10;
		// The ID is taken before the AddChild check, so a failed create still uses up an ID.
		popupListItem.ID = ms_UniquePopupID++;
		
		if(m_ActivePopups.Count != 0) {
			popupListItem.Depth = m_ActivePopups[m_ActivePopups.Count-1].Depth + 1;
		} else {
			popupListItem.Depth = 10;
		}
		
		if(popupListItem.PrefabObject == null) {
			Log.ErrorOut("ERROR:CreatePopup: could not AddChild prefab (" + popupPrefabName + ")");
			return -1;
		}
		
		IAmAPopUP idCard = popupListItem.PrefabObject.AddComponent<IAmAPopUP>();
		if(idCard != null) {
			idCard.SetMyID(popupListItem.ID);
		}
		
		UIWidget rootWidget = popupListItem.PrefabObject.GetComponent<UIWidget>();
        if (rootWidget != null)
        {
			rootWidget.depth = popupListItem.Depth;
            rootWidget.transform.localPosition = Vector3.zero;
        }
        else
        {
            UIPanel rootPanel = popupListItem.PrefabObject.GetComponent<UIPanel>();
            if (rootPanel != null)
            {
                rootPanel.depth = popupListItem.Depth;
                if (popupListItem.PrefabObject.GetComponent<TweenAlpha>() != null)
                {
                    // A panel with a fade-in tween starts fully transparent so it does not flash
                    // before the tween runs.
                    rootPanel.alpha = 0;
                }
            }
        }
		
		//Make sure we have a darkening thing behind us
		if(popupListItem.PrefabObject.transform.Find("Darken") == null) {
			//Add the object
	        GameObject objDarken = Resources.Load("Prefabs/Darken", typeof(GameObject)) as GameObject;
			if(objDarken == null) {
				Log.ErrorOut("ERROR:CreatePopup: could not create prefab (Darken)");
			} else {
				// Adds the shared darkening backdrop only when the popup prefab has no "Darken"
				// child of its own.
				NGUITools.AddChild(popupListItem.PrefabObject, objDarken);
			}
		}

        m_ActivePopups.Add(popupListItem);

		if(hideHidables)
			UpdateHideState();
		
		return popupListItem.ID;
    }

    public int CreateGenericPopup(string sTitle, string sBodyText, GenericPopupScript.PopupStyle popupStyle, GenericPopupScript.ButtonCallback yesCallback = null, GenericPopupScript.ButtonCallback noCallback = null, GenericPopupScript.CloseFlags closeFlags = (GenericPopupScript.CloseFlags.YesButton | GenericPopupScript.CloseFlags.NoButton))
    {
        int newID = CreatePopup("Popups/GenericPopup");
        if (newID != -1)
        {
            GameObject newObj = GetPopupObject(newID);
            // Assumes the GenericPopup prefab carries GenericPopupScript.
            GenericPopupScript popupScript = newObj.GetComponent<GenericPopupScript>();
            popupScript.SetTitleText(sTitle);
            popupScript.SetBodyText(sBodyText);
            popupScript.SetPopupStyle(popupStyle);
            popupScript.SetCloseFlags(closeFlags);
            popupScript.SetCallbacks(yesCallback, noCallback);
        }
        return newID;
	}

	/// <summary>
	/// Returns the list index of the popup removed, not its ID, or -1 when there is none.
	/// </summary>
	public int RemoveTopPopup() {
		int totalPopups = m_ActivePopups.Count;
        if (totalPopups != 0)
        {
            //Loop backwards as not all popups have to close on the top-most
            for(int i = totalPopups-1; i >= 0; --i)
            {
                // Entries with no object were already destroyed and are skipped, so they never
                // count as the top.
                if(m_ActivePopups[i].PrefabObject != null)
                {
                    DestroyPopup(i, true);
                    m_ActivePopups.RemoveAt(i);
                    UpdateHideState();
                    return i; // Just kill the first found
                }
		    }
		}
        return -1;
	}

	/// <summary>
	/// Marks the entry as dead by setting ID -1 and clearing the object and name, but leaves it in
	/// the list; callers do the RemoveAt. With bDestroy false the object is released but kept
	/// alive.
	/// </summary>
	void DestroyPopup(int iIndex, bool bDestroy) {
		if(iIndex < m_ActivePopups.Count) {
			if(m_ActivePopups[iIndex].PrefabObject != null) {
				//Kill the ID Card
				IAmAPopUP idCard = m_ActivePopups[iIndex].PrefabObject.GetComponent<IAmAPopUP>();
				if(idCard != null) {
					// Clears the popup's own record of its ID before it goes.
					idCard.SetMyID(-1);
				}
				
				// prepare it for the queue
				PopupList killPopup =  m_ActivePopups[iIndex];
                killPopup.ID = -1; // this mean it's in the queue
				if(bDestroy) {
                    //Destory it
                    UnityEngine.Object.Destroy(killPopup.PrefabObject);
				}
                killPopup.PrefabObject = null;
				killPopup.PrefabName = string.Empty;
				m_ActivePopups[iIndex] = killPopup;
			}
		}else {
			Log.ErrorOut("ERROR:DestroyPopup: Index to high iIndex=" + iIndex.ToString() + " Total=" + m_ActivePopups.Count.ToString());
		}
	}
	
	public void RemoveAllPopups() {
        if (m_ActivePopups.Count != 0)
        {
            for (int i = 0; i < m_ActivePopups.Count; ++i)
            {
                DestroyPopup(i, true);
            }
            // Every entry is destroyed before the list is cleared, so the index loop never shifts.
            m_ActivePopups.Clear();
            UpdateHideState();
        }
	}
	
	public GameObject GetPopupObject(int iID) {
		// -1 is the dead-popup marker, so it can never match a live popup.
		if(iID == -1) {
			Log.ErrorOut("ERROR:GetPopupObject:Trying to get popup via invalid ID");
			return null;
		} else {
			for(int iActiveIndex = 0; iActiveIndex < m_ActivePopups.Count; iActiveIndex++ ) {
				if(m_ActivePopups[iActiveIndex].ID == iID) {
					return m_ActivePopups[iActiveIndex].PrefabObject;
				}
			}
		}
		return null;
	}
	
	public void RemovePopupByID(int iID) { 
		if(iID == -1) {
			Log.ErrorOut("ERROR:RemovePopupByID:Trying to destroy by invalid ID");
			return;	
		}
		else{
	        for (int iActiveIndex = 0; iActiveIndex < m_ActivePopups.Count; ++iActiveIndex)
	        {
	            if (m_ActivePopups[iActiveIndex].ID == iID)
	            {
	                DestroyPopup(iActiveIndex, true);
					m_ActivePopups.RemoveAt(iActiveIndex);
					UpdateHideState();
					break; // can't Remove more than one popup per call
	            }
	        }
		}
   }
	
	
	/// <summary>
	/// Same lookup as RemovePopupByID, but the object is only detached from the list, not
	/// destroyed.
	/// </summary>
	public void RemoveRefID(int iID) { 
		if(iID == -1) {
			Log.ErrorOut("ERROR:RemovePopupByID:Trying to destroy by invalid ID");
			return;	
		}
		else{
	        for (int iActiveIndex = 0; iActiveIndex < m_ActivePopups.Count; ++iActiveIndex)
	        {
	            if (m_ActivePopups[iActiveIndex].ID == iID)
	            {
                    // don't destory - it's an integration popup
	                DestroyPopup(iActiveIndex, false);
					m_ActivePopups.RemoveAt(iActiveIndex);
					UpdateHideState();
					break; // can't Remove more than one popup per call
	            }
	        }
		}
   }
#endregion
	
#region Popup Helpers
	public void SetObjectsAchor(GameObject theObject, AttatchTo toWhat) {
		if(theObject == null) {
			Log.ErrorOut("ERROR:SetObjectsAchor - the object is null");
			return;	
		}
		
		Transform attachTransform = null;

        switch (toWhat)
        {
			case AttatchTo.CenterScreen:
				attachTransform = CenterScreenTransform;
				break;
			case AttatchTo.CenterScreenSafe:
				attachTransform = CenterScreenSafeTransform;
				break;
			case AttatchTo.FullScreen:
				attachTransform = FullScreenTransform;
				break;
			case AttatchTo.FullScreenSafe:
				attachTransform = FullScreenSafeTransform;
				break;
		}
		if(attachTransform == null) {
			Log.ErrorOut("ERROR: could not find transform for " + toWhat.ToString());
			return;
		}
		
		//Is it a panel or a wedget?
		UIPanel thePanel = theObject.GetComponent<UIPanel>();
		if(thePanel != null){
			thePanel.SetAnchor(attachTransform);
		} else {
			UIWidget theWidget = theObject.GetComponent<UIWidget>();
			if(theWidget == null) {
				Log.ErrorOut("ERROR: could not frind widget for panel for "+ theObject.name);
				return;	
			}
			
			theWidget.SetAnchor(attachTransform);
			
		}
    }
#endregion

#region Android Back Button Management
    private void AndroidBackButtonUpdate()
    {
        // Order: close the top popup, then the top menu; only when neither is open does it pause
        // in game or ask to quit out of game.
        if (Input.GetKeyUp(KeyCode.Escape) == true)
        {
            if (BackButtonClosePopup() == -1)
            {
                if (BackButtonCloseMenu() == -1)
                {
                    //NOTE: We could have multiple MenuScenes! So we need a way to see if we are the top scene
                    if (FrontendMan.Instance != null)
                    {
                        if(FrontendMan.Instance.AreWeInGame())
                        {
                            //Show pause menu, connected to PauseButton
                            if(GameStateMan.instance != null)
                            {
                                // Pausing is allowed only once gameplay has begun, relying on the
                                // order of the GameStateTypesEnum values.
                                if(GameStateMan.instance.GetCurrentStateType() >= GameStateMan.GameStateTypesEnum.InGame)
                                {
                                    if(m_PauseMenuName.Length != 0)
                                    {
                                        CreateMenu(m_PauseMenuName, false);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Quitting is done in a coroutine so the save and camera shutdown
                            // happen before Application.Quit.
                            CreateGenericPopup(string.Empty, TextMan.Instance.GetText("FE.ConfirmQuitApplication"), GenericPopupScript.PopupStyle.YesNo, () => StartCoroutine("QuitApplication"), null, GenericPopupScript.CloseFlags.NoButton | GenericPopupScript.CloseFlags.YesButton);
                        }
                    }
                }
            }
        }
    }

    // Remove the top new popup. Ignoring integration popups returns -1 if no pop up found to remove
    private int BackButtonClosePopup()
    {
        int totalPopups = m_ActivePopups.Count;
        if (totalPopups > 0)
        {
            //Loop backwards as not all popups have to close on the top-most
            for (int iActivePopup = totalPopups - 1; iActivePopup >= 0; --iActivePopup)
            {
                if (m_ActivePopups[iActivePopup].PrefabObject != null)
                {
                    //Check if it implements IBackButton, if so inform it
	                bool hadBackCalled = false;
                    MonoBehaviour[] allScrips = m_ActivePopups[iActivePopup].PrefabObject.GetComponents<MonoBehaviour>();
                    foreach (MonoBehaviour eachScript in allScrips)
                    {
                        // Every IBackButton script on the popup is told, not just the first; the
                        // popup stays open so those scripts decide.
                        if (eachScript is IBackButton)
                        {
                            IBackButton bb = (IBackButton)eachScript;
                            if (bb != null)
                            {
                                bb.OnBackButton();
                                hadBackCalled = true;
                            }
                        }
                    }

                    if (!hadBackCalled)
                    {
	                    // Only close if there's not a script to handle it
                        RemovePopupByID(m_ActivePopups[iActivePopup].ID);
                    }
                    // Stop On the first one we find
                    return iActivePopup;
                }
            }
        }
        // nothing to do
        return -1;
    }

    // Remove the top new MENU. ignoring the name of the base menu  returns -1 if no pop up found to remove
    private int BackButtonCloseMenu()
    {
        bool bCanClose = true;
        if (m_Menus.Count > 0)
        {
            if (m_CurrentMenuIndex >= 0)
            {
                // The base menu is never popped, though its IBackButton handler still runs.
                if (m_Menus[m_CurrentMenuIndex].PrefabName == m_BaseMenu)
                {
                    bCanClose = false;
                }
            }

	        // Search for IBackButton contract, if it has it - call it
	        if(m_Menus[m_CurrentMenuIndex].PrefabObject != null)
	        {
		        MonoBehaviour[] allScrips = m_Menus[m_CurrentMenuIndex].PrefabObject.GetComponents<MonoBehaviour>();
			    foreach (MonoBehaviour eachScript in allScrips)
			    {
				    if (eachScript is IBackButton)
				    {
					    IBackButton bb = (IBackButton)eachScript;
					    if (bb != null)
					    {
						    bb.OnBackButton();
						    return 1; // we're done - don't close the menu
					    }
				    }
			    }
	        }

            if (bCanClose && m_CurrentMenuIndex >= 0)
            {
                DestoryTopMenu();

                if (FrontendMan.Instance != null)
                {
                    // last menu 
                    if ( (FrontendMan.Instance.AreWeInGame() == false) && (m_CurrentMenuIndex == -1) && (m_BaseMenu.Length != 0))
                    {
                        CreateMenu(m_BaseMenu, false);
                    }
                }

                ActivateTopMenu();
                return 1; // we're done
	        }
	    }

        // nothing to do
        return -1;
    }

    private IEnumerator QuitApplication()
	{
		SaveData.CommitToDisk();

		if (Camera.main != null)
			Camera.main.enabled = false;
        UICamera.currentCamera.enabled = false; // turn off this since the camera is getting turned off. Not ideal - but needed.
        // Gives the save and server update at least a frame before exiting.
        yield return new WaitForSeconds(0.1f);	//	we just need one frame to update the server but we'll give it a little breathing room anyway
        UnityEngine.Application.Quit();
    }
#endregion
	
#region Member Fields
	// Menus
    [Tooltip("This os the name of the menu we go back to if you press escape/back enough times (on android)")]
    public string m_BaseMenu;
	
   	int m_CurrentMenuIndex = -1;
   	List< MenuList> m_Menus = new List<MenuList>();

	// Popups
   	List<PopupList> m_ActivePopups = new List<PopupList>();
	bool 			m_CurrentlyHiding = false;
	
	// Pause Button
	public string m_PauseMenuName = "Menus/TempLevelMenu";

#endregion
}
