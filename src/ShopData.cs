/*
 * A static shop catalogue. Items are validated on construction, added to a single list whose index
 * serves as the item handle, and counted per currency. The built-in wool-priced sheep styles are
 * added lazily on the first call to GetTotalShopItems, so lookups by index or ID only find them
 * after that call. Prices, wool quantities and text are read from app config and localization each
 * time, with the constructor values as fallbacks. Ownership lives in save data under each item's
 * unlock key. The extra data carries a "SheepStyle:texture" pair, which maps between item IDs and
 * sheep textures.
 */
#define ENABLE_LOGGING

using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using LitJson;

public class ShopData
{
  /// <summary>
  /// One catalogue entry. Its fields hold raw localization keys and fallback prices, and the public
  /// getters resolve them through TextMan, AppConfigData, IAPMan and SaveData on every read.
  /// </summary>
  public class ShopItemInformation
  {
    // Constants
    public enum ShopItemCurrency
    {
      kSIC_Real,
      kSIC_Wool,
      /// <summary>
      /// kSIC_Num sets the size of the per-currency count array, and GetNumShopItems rejects it as
      /// a currency.
      /// </summary>
      kSIC_Num    // Don't use this! it is the total number of enums
    }
    
    // Members
    
    // private members ---------
    
    private bool     m_Valid;
    
    private string   m_ItemID;          // A unique ID for the item. e.g. sheepstyle_scarf_01
    private string   m_ItemName;
    private string   m_ItemDescription;
    private string   m_ItemSpecialText;
    private string   m_PrefabName;
    private ShopItemCurrency m_CurrencyType;
    /// <summary>
    /// This value is only a fallback: ItemWoolAmount prefers the price or quantity from app config.
    /// </summary>
    private int      m_Wool;            // Cost of item in wool
    
    private string m_UnlockWhenBought;  // The string which is used in savedata to unlock stuff.
    private string m_ExtraData;         // Stores extra data. Which is now used for sheepstyle
                                        
    // -------------------------
    
    // Constructors
    public ShopItemInformation(
      string itemID, 
      string itemName, 
      string itemDescription, 
      string itemSpecailText,
      string prefabName,  
      ShopItemCurrency currencyType,
      int wool,
      string unlockKey,
      string extraData)
    {
      // Validity starts as true and each failed check clears it, so every problem is logged before
      // AddItem rejects the item. The special text, unlock key and extra data are not checked.
      m_Valid = true;
      
      m_ItemID          = itemID;
      m_ItemName        = itemName;
      m_ItemDescription = itemDescription;
      m_ItemSpecialText = itemSpecailText;
      m_PrefabName      = prefabName;
      m_CurrencyType    = currencyType;
      m_Wool            = wool;
      
      m_UnlockWhenBought = unlockKey;
      m_ExtraData = extraData;
      
      // Check for missing stuff!
      if(m_ItemID == null || m_ItemID.Length == 0)
      {
        Log.ErrorOut("ShopData.AddItem - No Item ID");
        m_Valid = false;
      }
      else if(GetShopItemIndex(m_ItemID) != -1)
      {
        Log.ErrorOut("ShopData.AddItem - Item already exists");
        m_Valid = false;
      }
      
      if(m_ItemName == null || m_ItemName.Length == 0)
      {
        Log.ErrorOut("ShopData.AddItem - No Item Name");
        m_Valid = false;
      }
      
      if(m_ItemDescription == null || m_ItemDescription.Length == 0)
      {
        Log.ErrorOut("ShopData.AddItem - No Item description");
        m_Valid = false;
      }
      
      if(m_PrefabName == null || m_PrefabName.Length == 0)
      {
        Log.ErrorOut("ShopData.AddItem - No Item prefab");
        m_Valid = false;
      }
      
      // Zero wool is allowed, and HasBeenBought treats a free wool item as owned.
      if(m_Wool < 0)
      {
        Log.ErrorOut("ShopData.AddItem - Cant have negative wool");
        m_Valid = false;
      }
    }
    
    public bool Valid
    {
      get
      {
        return m_Valid;
      }
    }
    
    // Getters
    public string ItemID
    {
      get
      {
        return m_ItemID;
      }
    }
    
    public string ItemName
    {
      get
      {
        // Returns the localized text for the stored key, not the key itself.
        return TextMan.Instance.GetText(m_ItemName);
      }
    }
    
    public string ItemDescription
    {
      get
      {
        string description = string.Empty;
        
        if(m_CurrencyType == ShopItemCurrency.kSIC_Real)   // If real buy: Get the number of wool from Appconfig to inject it into the localization string for the description
        {
          description = TextMan.Instance.GetText("FEText.RealCurrencyItemDesc");
          // For example, a quantity of 500 from app config turns the "woolamount" placeholder in
          // the localized text into "500".
          description = TextMan.Instance.SearchReplace(description, "woolamount", ItemWoolAmount.ToString());
          
          // App config can replace the description per item under "<ItemID>.description"; the text
          // built above is only the fallback.
          return AppConfigData.Instance.GetTranslatedString(m_ItemID + ".description", description); 
        }
        
        // Not real buy: just use localized string
        description = TextMan.Instance.GetText(m_ItemDescription);
        return AppConfigData.Instance.GetTranslatedString(m_ItemID + ".description", description); 
        
      }
    }
    
    public string ItemSpecialText
    {
      get
      {
        string specialText = m_ItemSpecialText;
        // A null or empty key is passed on untranslated. Items without special text can still get
        // a value from app config under "<ItemID>.icon_text".
        if(!string.IsNullOrEmpty(m_ItemSpecialText))
          specialText = TextMan.Instance.GetText(m_ItemSpecialText);
          
        
        return AppConfigData.Instance.GetTranslatedString(m_ItemID + ".icon_text", specialText); 
      }
    }
    
    public string ItemPrefabName
    {
      get
      {
        return m_PrefabName;
      }
    }
    
    public ShopItemCurrency ItemCurrencyType
    {
      get
      {
        return m_CurrencyType;
      }
    }
    
    public bool ItemIsConsumable
    {
      get
      {
        // Only real-money items count as consumable, while wool items are permanent unlocks kept
        // in save data.
        return (m_CurrencyType == ShopItemCurrency.kSIC_Real);
      }
    }
    
    public string ItemDisplayCost
    {
      get
      {
        // Real currency? Return localized string
        if(m_CurrencyType == ShopItemCurrency.kSIC_Real)
        {
          // The real-money price is the store's localized string for this item ID, so the store
          // product ID must equal ItemID.
          return IAPMan.Instance.GetLocalizedProductCost(m_ItemID);
        }
        
        // Normal items: Return the cost
        return ItemWoolAmount.ToString();
      }
    }
    
    public int ItemWoolAmount
    {
      get
      {
        // Real Money - Wools from appconfig
        if(m_CurrencyType == ShopItemCurrency.kSIC_Real)
        {
          // For real-money items the value is how much wool the purchase grants, read as an int.
          // For wool items it is the cost, read as a float and truncated, so a configured 249.9
          // becomes 249.
          return AppConfigData.Instance.GetInt("prices." + m_ItemID + ".quantity", m_Wool);
        }
        
        // Normal items - Price from appconfig
        return (int)AppConfigData.Instance.GetFloat("prices." + m_ItemID + ".cost", (float)m_Wool);
      }
    }
    
    public string ItemExtraData
    {
      get
      {
        return m_ExtraData;
      }
    }
    
    public bool HasBeenBought()
    {
        // An item with no unlock key is never owned, even a free wool item, because this check
        // comes first.
        if(m_UnlockWhenBought == null || m_UnlockWhenBought.Length == 0)
          return false;
        
       // Free wool items count as owned
       if(m_CurrencyType == ShopItemCurrency.kSIC_Wool && ItemWoolAmount == 0)
       {
         return true;
       }
       
       // Any nonzero save value under the unlock key marks the item as bought.
       if(SaveData.GetInt(m_UnlockWhenBought, 0) != 0)
            return true;
       
       return false;
    }
    
    // Setters
    
    public  void SetBought(bool bought)
    {
      // Writes 1 or 0 under the same unlock key that HasBeenBought reads back.
      SaveData.SetInt(m_UnlockWhenBought, (bought ? 1 : 0));
    }
  }
  
  // ------------------------------------------------------------------------------
  // Private Members

  private static bool m_WoolItemsAdded = false;
  public static bool m_AllItemsCosted = false;

  /// <summary>
  /// List position is the index that AddItem returns and that every index-based getter uses. Items
  /// are never removed, so indexes stay stable.
  /// </summary>
  private static List<ShopItemInformation> m_ShopItems = new List<ShopItemInformation>();
  private static int[] m_ShopItemCounts = new int[(int)ShopItemInformation.ShopItemCurrency.kSIC_Num]; // Keeps track of how many items of each currency type there are
  // ------------------------------------------------------------------------------
  // Public members

  public static int AddItem(string itemID, 
                            string itemName, 
                            string itemDescription, 
                            string itemSpecailText,
                            string prefabName,  
                            ShopItemInformation.ShopItemCurrency currencyType, 
                            int wool,
                            string unlockKey,
                            string extraData)
  {
    ShopItemInformation newItem = new ShopItemInformation(itemID, itemName, itemDescription, itemSpecailText, prefabName, currencyType, wool, unlockKey, extraData);
    return AddItem(newItem);
  }
  
  public static int AddItem(ShopItemInformation item)
  {
    // Invalid items are dropped with a return of -1, so callers must check the result before using
    // it as an index.
    if(item.Valid == false)
    {
      Log.ErrorOut("ShopData.AddItem - Did not Add item due to errors in the data");
      return -1;
    }
    
    m_ShopItems.Add(item);
    // The counts stay in step with the list, because each successful add increments its own
    // currency's slot exactly once.
    m_ShopItemCounts[(int)item.ItemCurrencyType]++;
     
    return m_ShopItems.Count - 1;
  }
  
  public static void AddWoolItems()
  {
    // The built-in sheep styles, all priced in wool, each unlocked by a save key equal to its item
    // ID, and each naming its sheep texture after "SheepStyle:". The default style costs 0, so it
    // counts as owned once it is registered.
    ShopItemInformation[]   woolItems = 
    {
   /* Iteam ID,                 Item name                 Item description                        Item special text         Item prefab name                                currency type                                                    Item wool Unlock key            ExtraData            */
      new ShopItemInformation("sheepstyledefault", "FEText.SheepStyleDefaultName", "FEText.SheepStyleDefaultDesc", string.Empty,"Prefabs/Shop/SheepStyles/SheepStylePrefab", ShopItemInformation.ShopItemCurrency.kSIC_Wool, 0   , "sheepstyledefault", "SheepStyle:CH_Sheep_001") ,
      new ShopItemInformation("sheepstyleblacksheep", "FEText.SheepStyleBlackName", "FEText.SheepStyleBlackDesc", string.Empty,"Prefabs/Shop/SheepStyles/SheepStylePrefab", ShopItemInformation.ShopItemCurrency.kSIC_Wool, 250   , "sheepstyleblacksheep", "SheepStyle:CH_Sheep_003") ,
      new ShopItemInformation("sheepstyleblackwhite", "FEText.SheepStyleBlackWhiteName", "FEText.SheepStyleBlackWhiteDesc", string.Empty,"Prefabs/Shop/SheepStyles/SheepStylePrefab", ShopItemInformation.ShopItemCurrency.kSIC_Wool, 500   , "sheepstyleblackwhite", "SheepStyle:CH_Sheep_002") ,
      new ShopItemInformation("sheepstyleaves", "FEText.SheepStyleLeavesName", "FEText.SheepStyleLeavesDesc", string.Empty,"Prefabs/Shop/SheepStyles/SheepStylePrefab", ShopItemInformation.ShopItemCurrency.kSIC_Wool, 750   , "sheepstyleaves", "SheepStyle:CH_Sheep_007") ,
      new ShopItemInformation("sheepstylebluerinse", "FEText.SheepStyleBluerinseName", "FEText.SheepStyleBluerinseDesc", string.Empty,"Prefabs/Shop/SheepStyles/SheepStylePrefab", ShopItemInformation.ShopItemCurrency.kSIC_Wool, 1000   , "sheepstylebluerinse", "SheepStyle:CH_Sheep_012") ,
      new ShopItemInformation("sheepstyleshaved", "FEText.SheepStyleShavedName", "FEText.SheepStyleShavedDesc", string.Empty,"Prefabs/Shop/SheepStyles/SheepStylePrefab", ShopItemInformation.ShopItemCurrency.kSIC_Wool, 1500   , "sheepstyleshaved", "SheepStyle:CH_Sheep_019") ,
      new ShopItemInformation("sheepstylepink", "FEText.SheepStylePinkName", "FEText.SheepStylePinkDesc", string.Empty,"Prefabs/Shop/SheepStyles/SheepStylePrefab", ShopItemInformation.ShopItemCurrency.kSIC_Wool, 2000   , "sheepstylepink", "SheepStyle:CH_Sheep_014") ,
      new ShopItemInformation("sheepstylegolden", "FEText.SheepStyleGoldenName", "FEText.SheepStyleGoldenDesc", string.Empty,"Prefabs/Shop/SheepStyles/SheepStylePrefab", ShopItemInformation.ShopItemCurrency.kSIC_Wool, 2000   , "sheepstylegolden", "SheepStyle:CH_Sheep_011") ,
      new ShopItemInformation("sheepstylefrench", "FEText.SheepStyleFrenchName", "FEText.SheepStyleFrenchDesc", string.Empty,"Prefabs/Shop/SheepStyles/SheepStylePrefab", ShopItemInformation.ShopItemCurrency.kSIC_Wool, 3000   , "sheepstylefrench", "SheepStyle:CH_Sheep_004") ,
      new ShopItemInformation("sheepstylecharleston", "FEText.SheepStyleCharlestonName", "FEText.SheepStyleCharlestonDesc", string.Empty,"Prefabs/Shop/SheepStyles/SheepStylePrefab", ShopItemInformation.ShopItemCurrency.kSIC_Wool, 3500   , "sheepstylecharleston", "SheepStyle:CH_Sheep_018") ,
      new ShopItemInformation("sheepstyleangel", "FEText.SheepStyleAngelName", "FEText.SheepStyleAngelDesc", string.Empty,"Prefabs/Shop/SheepStyles/SheepStylePrefab", ShopItemInformation.ShopItemCurrency.kSIC_Wool, 4000   , "sheepstyleangel", "SheepStyle:CH_Sheep_013") ,
      new ShopItemInformation("sheepstylehippy", "FEText.SheepStyleHippyName", "FEText.SheepStyleHippyDesc", string.Empty,"Prefabs/Shop/SheepStyles/SheepStylePrefab", ShopItemInformation.ShopItemCurrency.kSIC_Wool, 4000   , "sheepstylehippy", "SheepStyle:CH_Sheep_017") ,
      new ShopItemInformation("sheepstyleskeleton", "FEText.SheepStyleSkeletonName", "FEText.SheepStyleSkeletonDesc", string.Empty,"Prefabs/Shop/SheepStyles/SheepStylePrefab", ShopItemInformation.ShopItemCurrency.kSIC_Wool, 4500   , "sheepstyleskeleton", "SheepStyle:CH_Sheep_005") ,
      new ShopItemInformation("sheepstylelambo", "FEText.SheepStyleLamboName", "FEText.SheepStyleLamboDesc", string.Empty,"Prefabs/Shop/SheepStyles/SheepStylePrefab", ShopItemInformation.ShopItemCurrency.kSIC_Wool, 5000   , "sheepstylelambo", "SheepStyle:CH_Sheep_015") ,
      new ShopItemInformation("sheepstylerobot", "FEText.SheepStyleRobotName", "FEText.SheepStyleRobotDesc", string.Empty,"Prefabs/Shop/SheepStyles/SheepStylePrefab", ShopItemInformation.ShopItemCurrency.kSIC_Wool, 5500   , "sheepstylerobot", "SheepStyle:CH_Sheep_010") ,
      new ShopItemInformation("sheepstylepirate", "FEText.SheepStylePirateName", "FEText.SheepStylePirateDesc", string.Empty,"Prefabs/Shop/SheepStyles/SheepStylePrefab", ShopItemInformation.ShopItemCurrency.kSIC_Wool, 6500   , "sheepstylepirate", "SheepStyle:CH_Sheep_006") ,
      new ShopItemInformation("sheepstylezombie", "FEText.SheepStyleZombieName", "FEText.SheepStyleZombieDesc", string.Empty,"Prefabs/Shop/SheepStyles/SheepStylePrefab", ShopItemInformation.ShopItemCurrency.kSIC_Wool, 7500   , "sheepstylezombie", "SheepStyle:CH_Sheep_009") ,
      new ShopItemInformation("sheepstyle8bit", "FEText.SheepStyle8bitName", "FEText.SheepStyle8bitDesc", string.Empty,"Prefabs/Shop/SheepStyles/SheepStylePrefab", ShopItemInformation.ShopItemCurrency.kSIC_Wool, 8500   , "sheepstyle8bit", "SheepStyle:CH_Sheep_008")
    };
    
    // AddItem logs and skips any entry that fails validation. A second call would therefore skip
    // every entry, because each ID would already be in the list.
    for(int i=0; i<woolItems.Length; ++i)
      AddItem(woolItems[i]);
    
  }

  public static int GetTotalShopItems()
  {
    // The flag is set only after the adds finish, and it makes this the one path in this class
    // that seeds the wool items.
    if(m_WoolItemsAdded == false)
    {
      AddWoolItems();
      m_WoolItemsAdded = true;
    }
  
    return m_ShopItems.Count;
  }

  public static int GetNumShopItems(ShopItemInformation.ShopItemCurrency type)
  {
    // kSIC_Num lies outside the count array's range, so this returns 0 instead of indexing.
    if(type == ShopItemInformation.ShopItemCurrency.kSIC_Num)
      return 0;

    return m_ShopItemCounts[(int)type];
  }


  public static ShopItemInformation GetShopItem(string ID)
  {
    // An unknown ID gives index -1, which the index overload logs as an error and turns into null.
    int index = GetShopItemIndex(ID);
    return GetShopItem(index);
  }
  
  public static ShopItemInformation GetShopItem(int index)
  {
    if(index < 0 || index >= m_ShopItems.Count)
    {
      Log.ErrorOut("GetShopItem - index ("+index+")out of range. Total shop items ("+m_ShopItems.Count+")");
      return null;
    }
    
    return m_ShopItems[index];
  }
  
  // This function look for an ID, and returns -1 if no such ID is found
  public static int GetShopItemIndex(string ID)
  {
    // A linear scan in which the first match wins. The given ID is compared with both the stored
    // ID and its lowercase form. For example, a stored "ItemA" matches "ItemA" or "itema" but not
    // "ITEMA".
    for(int i=0; i<m_ShopItems.Count; ++i)
    {
      if(m_ShopItems[i].ItemID == ID)
        return i;
      else if(m_ShopItems[i].ItemID.ToLower() == ID)
        return i;
    }

    return -1;
  }
  
  public static bool CanAffordItem(string ID)
  {
    int index = GetShopItemIndex(ID);
    return CanAffordItem(index);
  }

  public static bool CanAffordItem(int index)
  {
    if(index < 0 || index >= m_ShopItems.Count)
    {
      Log.ErrorOut("CanAffordItem - index ("+index+")out of range. Total shop items ("+m_ShopItems.Count+")");
      return false;
    }

    // Return true if real items
    if(m_ShopItems[index].ItemCurrencyType == ShopItemInformation.ShopItemCurrency.kSIC_Real)
    {
      return true;
    }
    
    // A wool item is affordable when its current price, after any app-config override, is at most
    // the balance. For example, a cost of 250 with a balance of 250 is affordable.
    if(m_ShopItems[index].ItemWoolAmount <= VirtualCurrencyMan.Instance.GetBalance())
      return true;

    return false;
  }
  
  // Get from the sheep texture name to the corresponding shop item ID
    public static string GetItemIDFromSheepTexture(string texture)
  {
    // Returns the first item whose texture matches. An empty texture string matches the first item
    // that has no sheep style.
    for(int i=0; i<m_ShopItems.Count; ++i)
    {
      if(GetSheepTextureFromItem(i) == texture)
        return m_ShopItems[i].ItemID;
    }
    Log.DebugOut("Item ID of sheep texture " + texture + " not found!");
    // An empty string means no match.
    return string.Empty;
  }

  // Get from the shop item ID to the corresponding sheep texture name
  public static string GetSheepTextureFromItem(string ID)
  {
    int index = GetShopItemIndex(ID);
    return GetSheepTextureFromItem(index);
  }

  public static string GetSheepTextureFromItem(int index)
  {
    if(index < 0 || index >= m_ShopItems.Count)
    {
      Log.ErrorOut("GetSheepTextureFromItem - index ("+index+")out of range. Total shop items ("+m_ShopItems.Count+")");
      return string.Empty;
    }

    // Only extra data of the form "SheepStyle:<texture>" yields a texture. For example,
    // "SheepStyle:CH_Sheep_003" returns "CH_Sheep_003", while any other prefix, or a value without
    // ':', gives an empty string.
    if(m_ShopItems[index].ItemExtraData != string.Empty)
    {
      string sheepStyle = m_ShopItems[index].ItemExtraData;
      // Any parts after the second are ignored, so "SheepStyle:a:b" returns "a".
      string[] splitStyleInfo = sheepStyle.Split(':');
  
      if(splitStyleInfo.Length >= 2)
      {
        if(splitStyleInfo[0] == "SheepStyle")
        {
          return splitStyleInfo[1];
        }
      }
    }
  
    
    return string.Empty;
  }
}
