using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Controller for the screen where the player can select different rewards to be purchased,
/// mainly sheep visual styles.
/// </summary>

[AddComponentMenu("Flockers/Frontend/Shop/Rewards Screen")]
public class RewardsScreen : ShopScreen
{
	/// <summary>
	/// Filled only when m_Grid is set; Start then reads its Length unchecked, so a missing grid
	/// throws there.
	/// </summary>
	ShopItem[] m_SheepShopItems = null;
	private Dictionary<int,string> m_SheepTextures = null;
	public Transform m_PanelTransform = null;
	public UISprite m_WoolIcon = null;
		
	/// <summary>
	/// Texture name of the style the player has picked on this screen; it is written to save data
	/// and the server only in OnDestroy, and only if it differs.
	/// </summary>
	private string		m_SelectedSheepTexture = string.Empty;
	/// <summary>
	/// -1 means no spinner is open; CloseServerPopup and OnDestroy reset it to -1 after removing
	/// the popup.
	/// </summary>
	private int 		m_ConectingToServerPopupID = -1;
	/// <summary>
	/// Set when a confirmation popup opens and cleared only after a successful purchase, so a
	/// failed purchase keeps it for the next confirmation.
	/// </summary>
	private string 		m_ItemPendingPurchaseID = string.Empty;
	/// <summary>
	/// Set on purchase success so the next item refresh plays the purchased effect once for that
	/// item, then clears it.
	/// </summary>
	private string 		m_ItemPendingEffectID = string.Empty;
		
	/// <summary>
	/// Seconds of real time; realtimeSinceStartup keeps counting even when timeScale is zero.
	/// </summary>
	private const float WaitForQueueTimeout = 30f;
	private const float WaitForConnectionCheckTimeout = 1.5f;
	private float m_ServerTimer = 0;
	private enum State 
	{
		CheckingConnection,
		WaitingForRequestQueue,
		InScreen,
	};
	/// <summary>
	/// Starts as InScreen so Update does nothing until Start decides whether to hold the player.
	/// </summary>
	private	State m_state = State.InScreen;

	public override void Start()
	{
		base.Start();

		// Hold up the player entering the rewards screen until the request queue is empty
		// (to avoid sanity check errors if making purchases while the queue still hasn't flushed)
		if (!ServerMan.instance.IsRequestQueueEmpty() 
			&& OnlineDirectoryService.Reachable
			&& OnlineAccountMan.IsLoggedIn())
		{
			Log.DebugLorveza("RewardsScreen:: Request queue not empty. Holding up the player until it is (checking connection...)");
			m_state = State.CheckingConnection;
			// If the availability callback has not arrived by this deadline, Update assumes no
			// connection and enters the screen.
			m_ServerTimer = Time.realtimeSinceStartup + RewardsScreen.WaitForConnectionCheckTimeout;

			m_ConectingToServerPopupID = MenuScene.Instance.CreatePopup("Popups/ConnectingToServerPopUp", false);
			ServerMan.instance.IsServerAvailable(delegate(int statusCode, string message, LitJson.JsonData data)
			{
				// The callback may arrive after the timeout has already moved the state to
				// InScreen; it is ignored in that case.
				if (m_state == State.CheckingConnection) 
				{
					// If there's an internet connection, the game will have force flushed the queue,
					// so wait for it empty before continuing
					if (statusCode == OnlineDefs.RequestStatus.Success) 
					{
						Log.DebugLorveza("RewardsScreen:: Request queue not empty. Waiting for it to empty...");
						// Switching the state and the deadline here lets Update poll the queue for
						// up to 30 seconds.
						ServerMan.instance.ForceQueueRetry();
						m_ServerTimer = Time.realtimeSinceStartup + RewardsScreen.WaitForQueueTimeout;
						m_state = State.WaitingForRequestQueue;
					}
					// No internet connection, goto the screen immediately 
					else 
					{
						Log.DebugLorveza("RewardsScreen:: Request queue not empty but there's no internet connection. Continuing to the screen");
						m_state = State.InScreen;
						CloseServerPopup();
					}
				}
				else 
				{
					Log.DebugLorveza("RewardsScreen:: ServerAvailable callback but state is not CheckingConnection");
				}
			});
		}
		else
		{
			m_state = State.InScreen;
			CloseServerPopup();
		}

		m_SelectedSheepTexture = SaveData.GetString("ActiveSheepTexture", "CH_Sheep_001");
		
		// HARDCODED: Cache the currently existing shop items
		if (m_Grid != null) 
		{
			m_SheepShopItems = m_Grid.GetComponentsInChildren<ShopItem>(true);
		}
		
		// Cache the mappings of item ID -> item's sheep texture
		m_SheepTextures = new Dictionary<int,string>(m_SheepShopItems.Length);
		for (int i = 0; i < m_SheepShopItems.Length; i++)
		{
			m_SheepTextures.Add(m_SheepShopItems[i].m_ItemIndex, ShopData.GetSheepTextureFromItem(m_SheepShopItems[i].m_ItemID));
		}
		
		// Retexture all the sheep on screen
		string tempValue = string.Empty;
		SheepRetexturer retexturer = null;
		for (int i = 0; i < m_SheepShopItems.Length; i++)
		{
			retexturer = m_SheepShopItems[i].GetComponent<SheepRetexturer>();
			if (retexturer != null) 
			{
				// If the index is missing, TryGetValue sets tempValue to null, and null is not
				// equal to string.Empty, so SetTexture would receive null.
				m_SheepTextures.TryGetValue(m_SheepShopItems[i].m_ItemIndex, out tempValue);
				
				if (tempValue != string.Empty) 
				{
					retexturer.SetTexture(tempValue, false);	
				}
			}
		}

		// Run once before subscribing so the items show the current state straight away; the
		// handlers are removed again in OnDestroy.
		OnInventoryUpdated();
		EventMan.m_InventoryUpdatedEvent += OnInventoryUpdated;
		EventMan.m_SaveDataUpdatedEvent += OnSaveDataUpdated;
	}

	private void OnDestroy()
	{
		// Close the spinner if it's still on
		if (m_ConectingToServerPopupID != -1) 
		{
			MenuScene.Instance.RemovePopupByID(m_ConectingToServerPopupID);
			m_ConectingToServerPopupID = -1;
		}

		// Save the sheep style on exiting the scene, if it changed sometime during
		// the game session
		string currentSheepStyle = SaveData.GetString("ActiveSheepTexture", "CH_Sheep_001");
		// Writes only when the pick changed, which avoids a server save each time the screen
		// closes.
		if (m_SelectedSheepTexture != currentSheepStyle) 
		{
			SaveData.SetString("ActiveSheepTexture", m_SelectedSheepTexture, false);
			ServerMan.instance.SaveValue<string>("ActiveSheepTexture", m_SelectedSheepTexture, OnlineDefs.ValueMergeBehaviour.Replace);
		}

		EventMan.m_InventoryUpdatedEvent -= OnInventoryUpdated;
		EventMan.m_SaveDataUpdatedEvent -= OnSaveDataUpdated;
	}

	public void Update()
	{
		switch (m_state)
		{
			// Timeout before assuming no internet connection
			case State.CheckingConnection:
			{
				if (Time.realtimeSinceStartup > m_ServerTimer) 
				{
					Log.DebugLorveza("RewardsScreen:: Taking too long to check server connection. Assume no connection & continue into the screen...");
					m_state = State.InScreen;
					CloseServerPopup();
				}

				// The callback from the server will change the state on success
				break;
			}
			case State.WaitingForRequestQueue:
			{
				bool done = false;
				if (ServerMan.instance.IsRequestQueueEmpty()) 
				{
					Log.DebugLorveza("RewardsScreen:: Request queue is now empty. Continuing into the screen...");
					done = true;
				}
				// Timeout if taking too long to empty the request queue
				if (Time.realtimeSinceStartup > m_ServerTimer)
				{
					Log.DebugLorveza("RewardsScreen:: Taking too long for the request queue to empty. Continuing into the screen anyway...");
					MenuScene.Instance.CreateGenericPopup(TextMan.Instance.GetText("FE.Popup.PurchaseFailedTitle"), TextMan.Instance.GetText("FE.Popup.PurchaseFailed.Generic"), GenericPopupScript.PopupStyle.Okay, null, null);
					done = true;
				}

				if (done) 
				{
					m_state = State.InScreen;
					CloseServerPopup();
				}

				break;
			}
		}
	}

	/// <summary>
	/// Deals with in-scene updates if save data has been changed on the server
	/// </summary>
	public void OnSaveDataUpdated()
	{
		// Update every item
		UpdateSheepShopItems();
	}

	/// <summary>
	/// Deals with in-scene updates if new purchases have been done on the server
	/// </summary>
	public void OnInventoryUpdated()
	{
		// Update every item
		UpdateSheepShopItems();
	}

	/// <summary>
	/// Actualiza the state of sheep unlocks (not coloured yet, coloured, coloured and selected)
	/// </summary>
	private void UpdateSheepShopItems()
	{
		ShopData.ShopItemInformation temp = null;
		string		sheepStyleTexture = string.Empty;

		for (int i = 0; i < m_SheepShopItems.Length; i++)
		{
			// Show that sheep as selected if the player is using it
			m_SheepTextures.TryGetValue(m_SheepShopItems[i].m_ItemIndex, out sheepStyleTexture);
			// TryGetValue leaves null for an unknown index, and this Length call would then throw.
			if (sheepStyleTexture.Length > 0)
			{
				if (sheepStyleTexture == m_SelectedSheepTexture) 
				{
					m_SheepShopItems[i].SetActiveEffectState(true);
				}
				else 
				{
					m_SheepShopItems[i].SetActiveEffectState(false);
				}
			}

			// Highlight the sheep if purchased
			temp = ShopData.GetShopItem(m_SheepShopItems[i].m_ItemIndex);
			m_SheepShopItems[i].SetBoughtStatus(temp.HasBeenBought());
			if (m_SheepShopItems[i].m_ItemID == m_ItemPendingEffectID) 
			{
				m_SheepShopItems[i].PlayPurchasedEffect();
				// Cleared at once so later refreshes do not replay the effect or report the
				// achievement again.
				m_ItemPendingEffectID = string.Empty;

				if(PlayerProgressMan.Instance != null && AchievementsMan.Instance != null)
					AchievementsMan.Instance.ReportTotalRewardsUnlocked(PlayerProgressMan.Instance.GetTotalRewardsUnlocked());
			}		
		}

		UpdateText();
	}
	
	/// <summary>
	/// Centres the panel around the currently selected sheep
	/// </summary>
	private void CenterOnActiveSheep()
	{
		string		sheepStyleTexture = string.Empty;

		// Does not stop at the first match, so if two items share the selected texture, the last
		// one sets the panel position.
		for (int i = 0; i < m_SheepShopItems.Length; i++)
		{			
			// Select the sheep we're using
			m_SheepTextures.TryGetValue(m_SheepShopItems[i].m_ItemIndex, out sheepStyleTexture);
			if (sheepStyleTexture == m_SelectedSheepTexture) 
			{
				// Move the scroll so that it appears at the middle
				Vector3 originalPos = -m_SheepShopItems[i].transform.localPosition;
				originalPos.y = m_PanelTransform.localPosition.y;
				m_PanelTransform.localPosition = originalPos;
			}
		}
	}

	/// <summary>
	/// Activate the state of the button so that it is reflected in the UI
	/// </summary>
	/// <param name="itemID">Item that needs the state change</param>
	/// <param name="purchasing">True if in purchasing state</param>
	private void SetItemPurchasingState(string itemID, bool purchasing)
	{
		for (int i = 0; i < m_SheepShopItems.Length; i++)
		{
			if (m_SheepShopItems[i].m_ItemID == itemID) 
			{
				m_SheepShopItems[i].SetPurchasingState(purchasing);
				break;
			}
		}
	}
	
	public override void SetHowMuchInView( float percInView )
	{
		base.SetHowMuchInView(percInView);

		// Colour the wool icon the same as the label
		if (m_WoolIcon != null) 
		{
			if (m_PriceLabel != null) 
			{
				// The icon copies the label's faded colour first; after that the label itself is
				// forced back to full alpha.
				m_WoolIcon.color = m_PriceLabel.color;
				Color desatColour = m_PriceLabel.color;
				desatColour.a = 1;
				m_PriceLabel.color = desatColour;				
			}
		}
	}
	
	/// <summary>
	/// Update the cost label and offer label whenever the centred item changes
	/// </summary>
	public override void UpdateText()
	{
		base.UpdateText();

		if (m_CurrentItemInView != null && m_WoolIcon != null) 
		{
			if (!ShopData.GetShopItem(m_CurrentItemInView.m_ItemID).HasBeenBought()) 
			{
				m_WoolIcon.gameObject.SetActive(true);
			}
			else 
			{
				m_WoolIcon.gameObject.SetActive(false);
			}
		}
	}
	
	//------------------------------------------------------- User clicked an item
	public override void ItemClicked(int index)
	{
		// Get the item info
		ShopData.ShopItemInformation temp = ShopData.GetShopItem(index);

		// No valid item
		if (temp == null) 
		{
			return;
		}

		// Only Wool shop items
		if (temp.ItemCurrencyType == ShopData.ShopItemInformation.ShopItemCurrency.kSIC_Wool)
		{
			// If it hasn't been purchased yet, ask to buy it
			if (!temp.HasBeenBought()) 
			{
				m_ItemPendingPurchaseID = temp.ItemID;

				// Confirmation popup
				string itemName = temp.ItemName;
				string bodyText = TextMan.Instance.GetText("FE.Popup.ConfirmBuySheepStyleBody");
				bodyText = TextMan.Instance.SearchReplace(bodyText, "sheepstylename", itemName);
				MenuScene.Instance.CreateGenericPopup(
					TextMan.Instance.GetText("FE.Popup.ConfirmBuySheepStyleTitle"), 
					bodyText, 
					GenericPopupScript.PopupStyle.YesNo, 
					new GenericPopupScript.ButtonCallback(AttemptPurchaseItem), 
					null);
			}
			// If already bought, select it
			else 
			{
				string sheepStyleTexture = string.Empty;
				m_SheepTextures.TryGetValue(index, out sheepStyleTexture);
				// An index with no mapping sets the selection to null, and then no item shows as
				// active.
				m_SelectedSheepTexture = sheepStyleTexture;
				UpdateSheepShopItems();
			}
		}
		// HARDCODED: Don't allow purchase of any other item type
	}

	public void AttemptPurchaseItem() 
	{
		if (ServerMan.instance == null) 
		{
			return;
		}

		if (m_ItemPendingPurchaseID != string.Empty) 
		{
			if (MenuScene.Instance != null && OnlineAccountMan.IsLoggedIn())
			{
				// The spinner is opened only when logged in; CloseServerPopup does nothing if it
				// was never opened.
				m_ConectingToServerPopupID = MenuScene.Instance.CreatePopup("Popups/ConnectingToServerPopUp", false);
			}

			SetItemPurchasingState(m_ItemPendingPurchaseID, true);

			// Price is not used on the server so pass in zero
			ServerMan.instance.MakeSoftPurchase(m_ItemPendingPurchaseID, 0f, FinishPurchaseItem); 
		}
	}

	public void FinishPurchaseItem(int statusCode, string message, LitJson.JsonData data) 
	{
		// Update the UI to make the purchased item go into shiny mode
		SetItemPurchasingState(m_ItemPendingPurchaseID, false);

		if (statusCode != 200) 
		{
			// Closing connection spinner
			CloseServerPopup();

			// Attempting to buy failed so show a warning
			string errorMessage = TextMan.Instance.GetText("FE.Popup.PurchaseFailed.Generic");
			// Only the INSUFFICIENT_FUNDS reason gets its own text; any other error, or a reply
			// that is not a JSON object, shows the generic message.
			if (data != null && data.IsObject && data.Keys.Contains("error") && data["error"] != null && data["error"].IsString) 
			{
				string errorReason = (string)data["error"];
				if (errorReason == "INSUFFICIENT_FUNDS") 
				{
					errorMessage = TextMan.Instance.GetText("FE.Popup.PurchaseFailed."+errorReason);
				}
			}

			MenuScene.Instance.CreateGenericPopup(TextMan.Instance.GetText("FE.Popup.PurchaseFailedTitle"), errorMessage, GenericPopupScript.PopupStyle.Okay, null, null);

			return;
		}

		// Request balance update
		ServerMan.instance.GetBalance(UpdateBalanceImmediately);

		// Get a new shop inventory, to update the locked state of the new unlock
		ServerMan.instance.GetInventory(OnServerInventoryReply);

		// Analytics for tracking purchase
		AnalyticsHelper.RegisterPurchaseWool(m_ItemPendingPurchaseID, ShopData.GetShopItem(m_ItemPendingPurchaseID).ItemDisplayCost);
		// Must be read before it is cleared on the next line; the effect plays when the inventory
		// update refreshes the items.
		m_ItemPendingEffectID = m_ItemPendingPurchaseID;
		m_ItemPendingPurchaseID = string.Empty;
	}

	private void UpdateBalanceImmediately(int statusCode, string message, LitJson.JsonData data) 
	{
		// Force refresh the balance display on purchase
		CurrencyControl.ForceUpdateBalance();
	}

	public void OnServerInventoryReply(int statusCode, string message, LitJson.JsonData data)
	{
		// Closing connection popup (needed on success or failures)
		CloseServerPopup();
	}

	/// <summary>
	/// Closes the 'Contacting server' popup if it has already been created
	/// </summary>
	private void CloseServerPopup() 
	{
		if (MenuScene.Instance != null && m_ConectingToServerPopupID > -1) 
		{
			MenuScene.Instance.RemovePopupByID(m_ConectingToServerPopupID);
			m_ConectingToServerPopupID = -1;
		}
	}
}
