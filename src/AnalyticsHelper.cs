using System.Collections;
using FocusGroupEnums;

/// <summary>
/// The game's analytics events, each registered with T17AnalyticsMan under a type and a name,
/// its values as parameters. Level numbers are sent counting from 1, as the server's are. While
/// there is no analytics manager yet the event is logged and dropped.
/// </summary>
public static class AnalyticsHelper
{
	public static void RegisterGameLaunched(bool fromNotification)
	{
		Hashtable parameters = new Hashtable();
		parameters["FromNotification"] = fromNotification;
		Register(AnalyticsEventType.Game, "Launched", parameters);
	}

	/// <summary>
	/// The length in seconds of the last session, saved when the app went to the background.
	/// </summary>
	public static void RegisterLastSessionTime(int sessionSeconds)
	{
		Hashtable parameters = new Hashtable();
		parameters["Seconds"] = sessionSeconds;
		Register(AnalyticsEventType.Game, "SessionTime", parameters);
	}

	public static void RegisterFacebookAccountLinked(string deviceId)
	{
		Hashtable parameters = new Hashtable();
		parameters["DeviceID"] = deviceId ?? string.Empty;
		Register(AnalyticsEventType.Social, "FacebookLinked", parameters);
	}

	public static void RegisterRateGameClicked()
	{
		Register(AnalyticsEventType.Social, "RateGame", null);
	}

	public static void RegisterHowToPlayVisited(bool inGame)
	{
		Hashtable parameters = new Hashtable();
		parameters["InGame"] = inGame;
		Register(AnalyticsEventType.Menu, "HowToPlay", parameters);
	}

	public static void RegisterShopVisited()
	{
		Register(AnalyticsEventType.Menu, "Shop", null);
	}

	/// <summary>
	/// A real-money purchase: the store's product and its price as the store shows it (empty when
	/// the store did not list the product).
	/// </summary>
	public static void RegisterPurchaseIAP(string productId, string price)
	{
		Hashtable parameters = new Hashtable();
		parameters["ProductID"] = productId ?? string.Empty;
		parameters["Price"] = price ?? string.Empty;
		Register(AnalyticsEventType.Purchase, "IAP", parameters);
	}

	/// <summary>
	/// A shop item bought with wool, and its cost as shown in the shop.
	/// </summary>
	public static void RegisterPurchaseWool(string itemId, string cost)
	{
		Hashtable parameters = new Hashtable();
		parameters["ItemID"] = itemId ?? string.Empty;
		parameters["Cost"] = cost ?? string.Empty;
		Register(AnalyticsEventType.Purchase, "Wool", parameters);
	}

	public static void RegisterLevelStarted(int levelNumber, bool hintActive, string sheepStyleItemId)
	{
		Hashtable parameters = new Hashtable();
		parameters["Level"] = levelNumber + 1;
		parameters["HintActive"] = hintActive;
		parameters["SheepStyle"] = sheepStyleItemId ?? string.Empty;
		Register(AnalyticsEventType.Level, "Started", parameters);
	}

	public static void RegisterHintBought(int levelNumber)
	{
		RegisterLevelEvent("HintBought", levelNumber);
	}

	public static void RegisterSkipBought(int levelNumber)
	{
		RegisterLevelEvent("SkipBought", levelNumber);
	}

	public static void RegisterLevelSkipped(int levelNumber)
	{
		RegisterLevelEvent("Skipped", levelNumber);
	}

	/// <summary>
	/// Bosses are numbered from 1 already, as their shop items are (unlock_boss_1...).
	/// </summary>
	public static void RegisterBossUnlocked(int bossNumber)
	{
		Hashtable parameters = new Hashtable();
		parameters["Boss"] = bossNumber;
		Register(AnalyticsEventType.Level, "BossUnlocked", parameters);
	}

	private static void RegisterLevelEvent(string eventName, int levelNumber)
	{
		Hashtable parameters = new Hashtable();
		parameters["Level"] = levelNumber + 1;
		Register(AnalyticsEventType.Level, eventName, parameters);
	}

	private static void Register(AnalyticsEventType eventType, string eventName, Hashtable parameters)
	{
		if (T17AnalyticsMan.Instance == null)
		{
			Log.DebugOut("AnalyticsHelper - no analytics manager, dropping " + eventType + "/" + eventName);
			return;
		}

		T17AnalyticsMan.Instance.RegisterEvent(eventType.ToString(), eventName, parameters);
	}
}
