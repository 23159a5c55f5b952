/*
 * Keeps the player's inventory as a persistent singleton. Each server inventory reply rebuilds a
 * dictionary of consumable counts and marks unlock items as bought in ShopData. Cached totals for
 * hints, boss hints, skips and boss unlocks are recomputed from the dictionary after every change,
 * and AddItem and ConsumeItem adjust it between replies. App config updates recount the skip and
 * boss-unlock price tiers. Save data updates reset the active sheep skin when its shop item is not
 * bought.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class InventoryMan : MonoBehaviour
{
	private static InventoryMan	m_instance			= null;
	public static InventoryMan instance
	{
		get { return m_instance; }
	}

	// Fields
    private bool m_SyncedWithServer;
	private int m_Hints;
	private int m_BossHints;
	private int m_Skips;
	private int m_Unlocks;

	private int m_MaxSkips;
	private int m_MaxBosses;

	/// <summary>
	/// Maps item ID to quantity. ConsumeItem removes an entry when it reaches zero, and server
	/// quantities of zero or less are skipped.
	/// </summary>
	private Dictionary<string, int> m_Consumables = new Dictionary<string, int>();
	
	public bool SyncedWithServer
	{
		get { return m_SyncedWithServer; }
	}
	
	public int Hints
	{
		get { return m_Hints; }
	}
	
	public int BossHints
	{
		get { return m_BossHints; }
	}
	
	public int Skips
	{
		get { return m_Skips; }
	}
	
	public int Unlocks
	{
		get { return m_Unlocks; }
	}

	public int MaxSkips
	{
		get { return m_MaxSkips; }
	}

	public int MaxBosses
	{
		get { return m_MaxBosses; }
	}

	// Unity overriden methods
	void Awake()
	{
		if (m_instance == null)
		{
			m_instance = this;
			GameObject.DontDestroyOnLoad(this.gameObject);
		}
		else
		{
			GameObject.Destroy(this.gameObject);
		}
	}

	void Start()
	{
		m_SyncedWithServer = false;

		ServerMan.m_InventoryReceivedEvent += OnReceivedInventory;

		ClearConsumables();

		EventMan.m_AppConfigUpdatedEvent += OnAppConfigUpdated;
		EventMan.m_SaveDataUpdatedEvent += OnSaveDataUpdated;
	}
	
	void OnDestroy()
	{
		ServerMan.m_InventoryReceivedEvent -= OnReceivedInventory;
		
		EventMan.m_AppConfigUpdatedEvent -= OnAppConfigUpdated;
		EventMan.m_SaveDataUpdatedEvent -= OnSaveDataUpdated;
	}

	public void OnAppConfigUpdated()
	{
		m_MaxSkips = 0;
		if (AppConfigData.Instance != null)
		{			
			// Counts consecutive price tiers from 1 up to the first missing cost, for which
			// GetFloat returns the -1 default. Example: tiers 1 to 3 priced and tier 4 absent give
			// 3. A gap at tier 2 stops the count at 1 even if tier 3 exists.
			while (AppConfigData.Instance.GetFloat("prices.skip_level_" + (m_MaxSkips + 1) + ".cost", -1) != -1)
			{
				m_MaxSkips++;
			}
		}

		m_MaxBosses = 0;
		if (AppConfigData.Instance != null)
		{			
			while (AppConfigData.Instance.GetFloat("prices.unlock_boss_" + (m_MaxBosses + 1) + ".cost", -1) != -1)
			{
				m_MaxBosses++;
			}
		}
	}
	
	// Message handling
	private void OnReceivedInventory(LitJson.JsonData data)
	{
		// Every reply replaces the local state: bought flags on wool items and all consumables are
		// cleared before the items are read.
		ClearInventory();
		
		if (data != null && data.Count > 0 && data.Keys.Contains("items"))
		{
			JsonData items = data["items"];
			if (items != null && items.Count > 0)
			{			
				foreach (string id in items.Keys)
				{
					JsonData	inventoryItem = items[id];
					if (inventoryItem != null && inventoryItem.Count > 0)
					{
						int quantity = 0;
						JsonData data_quantity = inventoryItem["quantity"];
						if (data_quantity != null)
						{
							// Quantity may arrive as a string or a number. An unparsable string
							// leaves it at 0, which UpdateInventory skips for consumables.
							if (data_quantity.IsString)
							{
								int.TryParse((string)data_quantity, out quantity);
							}
							else
							{  
								quantity = (int)data_quantity;
							}
						}
						
						UpdateInventory((string)inventoryItem["game_id"], 
						                (string)inventoryItem["type"], 
						                quantity);

						// Set once any non-empty item has been read; a reply with no items leaves
						// the flag as it was.
						m_SyncedWithServer = true;
					}
				}
			}
		}
		
		// Cached totals are recomputed before the achievement report and the save.
		UpdateConsumableCounts();

		if (PlayerProgressMan.Instance != null && AchievementsMan.Instance != null)
		{
			Log.DebugCaltavel("Total Rewards Unlocked = " + PlayerProgressMan.Instance.GetTotalRewardsUnlocked());
			AchievementsMan.Instance.ReportTotalRewardsUnlocked(PlayerProgressMan.Instance.GetTotalRewardsUnlocked());
		}
		
		SaveData.CommitToDisk();
		// only update success stars after all relevant inventory data is in (post-consumable count update, etc)
		EventMan.OnInventoryUpdated();	
	}
	
	public void OnSaveDataUpdated()
	{
		// In case the user had selected a sheep skin, but since lost the item from their inventory, set their final active skin back to default.
		string activeSheepSkin = SaveData.GetString("ActiveSheepTexture", "CH_Sheep_001");
		string	sheepTexture = string.Empty;
		ShopData.ShopItemInformation itemInfo = null;
		int numItems = ShopData.GetTotalShopItems();
		for (int i = 0; i < numItems; ++i)
		{
			sheepTexture = ShopData.GetSheepTextureFromItem(i);
			if (sheepTexture == activeSheepSkin)
			{
				itemInfo = ShopData.GetShopItem(i);
				// Only the first matching shop item that is not bought triggers the reset;
				// matching items that are bought are passed over.
				if (!itemInfo.HasBeenBought())
				{
					SaveData.SetString("ActiveSheepTexture", "CH_Sheep_001", true);
					break;
				}
			}
		}
	}
	
	// Private
	private void UpdateInventory(string itemId, string type, int quantity)
	{
		if (string.IsNullOrEmpty(itemId) || string.IsNullOrEmpty(type))
		{
			return;
		}

		Log.DebugLorveza("UpdateInventory: " + itemId + "  " + type + "  " + quantity);
		
		// Items that have been unlocked!
		// But NOT including bosses, mostly because bosses are a consumable - they act a bit different.
		if (type == "unlock")
		{
			int totalItems = ShopData.GetTotalShopItems();
			ShopData.ShopItemInformation itemInformation = ShopData.GetShopItem(itemId);
			if (itemInformation != null)
			{
				itemInformation.SetBought(true);
			}
		}
		
		// Add consumables to a dictionary that represents the local cache of our bought items
		if (type == "consumable")
		{
			if (quantity <= 0)
			{
				return;
			}
			
			m_Consumables.Add(itemId, quantity);
		}
	}

	// Manually add an item to the inventory
	public void AddItem(string itemID)
	{
        // Adds one unit, creating the entry at 1 for a new ID, then refreshes the cached totals.
        if (m_Consumables.ContainsKey(itemID))
        {
			m_Consumables[itemID] = m_Consumables[itemID] + 1;
			UpdateConsumableCounts();
        }
		else
		{
			m_Consumables.Add(itemID, 1);
			UpdateConsumableCounts();
        }
    }

	// Returns the count of the item in the inventory
	public int CountItem(string itemID)
	{
		int count = 0;
		
		// Missing IDs and non-positive counts both read as 0.
		if (m_Consumables.ContainsKey(itemID))
		{
			if (m_Consumables[itemID] <= 0)
				return 0;
			return m_Consumables[itemID];
		}
		
		return count;
	}

	// Consume an item from the inventory and return result
	public bool ConsumeItem(string itemID)
	{
		if (m_Consumables.ContainsKey(itemID))
		{
			if (m_Consumables[itemID] <= 0)
				return false;
			
			// Example: a count of 1 becomes 0 and the entry is removed, so CountItem then returns
			// 0 and another ConsumeItem returns false.
			m_Consumables[itemID] = m_Consumables[itemID] - 1;
			
			if (m_Consumables[itemID] <= 0)
			{
				m_Consumables.Remove(itemID);
			}

			UpdateConsumableCounts();

			return true;
		}
		
		return false;
	}
		
	private void UpdateConsumableCounts()
	{
		m_Hints = 0;
		m_BossHints = 0;
		m_Skips = 0;
		m_Unlocks = 0;
		
		// TryGetValue writes 0 when the key is absent, so missing hint entries read as zero.
		m_Consumables.TryGetValue("normal_hint", out m_Hints);
		m_Consumables.TryGetValue("boss_hint", out m_BossHints);
		
		// Skips and unlocks sum every ID with the prefix. For example, skip_level_1 at 2 and
		// skip_level_3 at 1 give m_Skips 3.
		foreach (string id in m_Consumables.Keys)
		{
			if (id.StartsWith("skip_level_"))
			{
				m_Skips += m_Consumables[id];
			}
			else if (id.StartsWith("unlock_boss_"))
			{
				m_Unlocks += m_Consumables[id];
			}
		}
	}
    
	private void ClearInventory()
	{
		// Clear the shop
		int totalItems = ShopData.GetTotalShopItems();
		for (int i = 0; i < totalItems; ++i)
		{
			ShopData.ShopItemInformation itemInformation = ShopData.GetShopItem(i);
			// Only wool-priced items lose their bought flag; real-money items keep theirs across
			// inventory replies.
			if (itemInformation != null && itemInformation.ItemCurrencyType == ShopData.ShopItemInformation.ShopItemCurrency.kSIC_Wool)
			{
				itemInformation.SetBought(false);
			}
		}
		ClearConsumables();
	}

	private void ClearConsumables()
	{
		m_Consumables.Clear();
		m_Hints = 0;
		m_BossHints = 0;
		m_Skips = 0;
		m_Unlocks = 0;
	}
}
