using System.Globalization;
using UnityEngine;
using LitJson;

/// <summary>
/// Holds the app config that the server sends (prices, rewards, store links, texts) and answers
/// dotted keys into it, e.g. "prices.skip_level_1.cost"; a key that is missing, or whose value is
/// of another kind, gives the caller's default. Until the first config arrives every key is
/// missing. Lives on a manager object of the first scene and is kept across scenes.
/// </summary>
public class AppConfigData : MonoBehaviour
{
	public enum StoreLinkType
	{
		Store,
		RateApp,
	}

#if UNITY_ANDROID
	private const string kStoreLinkPlatform = "android";
#else
	private const string kStoreLinkPlatform = "ios";
#endif

	private JsonData m_Config = null;

	private static AppConfigData m_Instance = null;
	public static AppConfigData Instance
	{
		get { return m_Instance; }
	}

	void Awake()
	{
		if (m_Instance == null)
		{
			m_Instance = this;
			DontDestroyOnLoad(gameObject);

			// Register for events that might occur from ServerMan
			ServerMan.m_AppConfigReceivedEvent += OnAppConfigReceived;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
		if (m_Instance == this)
		{
			ServerMan.m_AppConfigReceivedEvent -= OnAppConfigReceived;
		}
	}

	/// <summary>
	/// Whole numbers, numbers with a fraction (cut) and numbers written as strings are all read.
	/// </summary>
	public int GetInt(string key, int defaultValue)
	{
		JsonData value = Find(key);
		if (value != null)
		{
			if (value.IsInt)
				return (int)value;
			if (value.IsLong)
				return (int)(long)value;
			if (value.IsDouble)
				return (int)(double)value;
			double parsed;
			if (value.IsString && double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
				return (int)parsed;
		}
		return defaultValue;
	}

	public float GetFloat(string key, float defaultValue)
	{
		JsonData value = Find(key);
		if (value != null)
		{
			if (value.IsDouble)
				return (float)(double)value;
			if (value.IsInt)
				return (int)value;
			if (value.IsLong)
				return (long)value;
			float parsed;
			if (value.IsString && float.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
				return parsed;
		}
		return defaultValue;
	}

	/// <summary>
	/// The key holds the text in each language by the localization's language name, e.g.
	/// {"English": "...", "French": "..."}. Gives the text in the game's current language, or the
	/// default (itself already localized by the caller) when there is none; never null.
	/// </summary>
	public string GetTranslatedString(string key, string defaultValue)
	{
		JsonData translations = Find(key);
		string language = Localization.language;
		if (translations != null && translations.IsObject && !string.IsNullOrEmpty(language) && translations.Keys.Contains(language))
		{
			JsonData text = translations[language];
			if (text != null && text.IsString)
			{
				return (string)text;
			}
		}
		return defaultValue ?? string.Empty;
	}

	/// <summary>
	/// The links to the game's page in this platform's store ("store_links.android.store") and
	/// to its rating page ("store_links.android.rate_app"); empty until the config has them.
	/// </summary>
	public string GetStoreLink(StoreLinkType linkType)
	{
		string key = "store_links." + kStoreLinkPlatform + "." + (linkType == StoreLinkType.RateApp ? "rate_app" : "store");
		JsonData link = Find(key);
		if (link != null && link.IsString)
		{
			return (string)link;
		}
		return string.Empty;
	}

	/// <summary>
	/// Walks the config one dotted part at a time; null when any part is missing.
	/// </summary>
	private JsonData Find(string key)
	{
		JsonData node = m_Config;
		if (string.IsNullOrEmpty(key))
		{
			return null;
		}

		foreach (string part in key.Split('.'))
		{
			if (node == null || !node.IsObject || !node.Keys.Contains(part))
			{
				return null;
			}
			node = node[part];
		}
		return node;
	}

	/// <summary>
	/// Each config from the server replaces the last one whole; both the config request and
	/// the sync at login send it.
	/// </summary>
	private void OnAppConfigReceived(int statusCode, string message, JsonData data)
	{
		if (data == null || !data.IsObject)
		{
			Log.WarningOut("AppConfigData::OnAppConfigReceived - the config is not an object, keeping the last one");
			return;
		}

		m_Config = data;
		Log.DebugOut("AppConfigData::OnAppConfigReceived - " + data.Count + " config entries");

		// Finally tell everyone that the config update is done
		EventMan.OnAppConfigUpdated();
	}
}
