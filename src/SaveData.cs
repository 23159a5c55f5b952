using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LitJson;
using SaveDataTypes;

/// <summary>
/// The game's local store of ints and strings by key, kept in a JSON file under
/// Application.persistentDataPath. Setters write the file at once unless told not to (per-frame
/// callers pass false and the value goes to disk with the next write or CommitToDisk). Save data
/// that the server sends with the player's account replaces the local values of the same keys.
/// </summary>
public static class SaveData
{
	private const string kFileName = "SaveData.json";

	private static Dictionary<string, SaveValue> m_Values = new Dictionary<string, SaveValue>();
	// The file the values were read from; the store is read again when the data folder changes.
	private static string m_FilePath = null;
	private static bool m_Dirty = false;

	static SaveData()
	{
		// ServerMan's events are static, so the store listens from its first use for the whole run.
		// It is first used before any login (OnlineAccountMan reads "account" in Awake), so it
		// is listening before the server can send anything.
		ServerMan.m_SaveDataReceivedEvent += OnSaveDataReceived;
	}

	public static bool HasKey(string key)
	{
		Load();
		return m_Values.ContainsKey(key);
	}

	public static int GetInt(string key, int defaultValue = 0)
	{
		Load();
		SaveValue value;
		if (m_Values.TryGetValue(key, out value) && !value.m_IsString)
		{
			return value.m_IntValue;
		}
		return defaultValue;
	}

	public static string GetString(string key, string defaultValue = "")
	{
		Load();
		SaveValue value;
		if (m_Values.TryGetValue(key, out value) && value.m_IsString)
		{
			return value.m_StringValue;
		}
		return defaultValue;
	}

	public static void SetInt(string key, int value, bool commitToDisk = true)
	{
		Load();
		m_Values[key] = new SaveValue(value);
		m_Dirty = true;
		if (commitToDisk)
		{
			CommitToDisk();
		}
	}

	public static void SetString(string key, string value, bool commitToDisk = true)
	{
		Load();
		m_Values[key] = new SaveValue(value ?? string.Empty);
		m_Dirty = true;
		if (commitToDisk)
		{
			CommitToDisk();
		}
	}

	/// <summary>
	/// Writes the whole store to its file if anything changed since the last write.
	/// </summary>
	public static void CommitToDisk()
	{
		Load();
		if (!m_Dirty)
		{
			return;
		}

		JsonWriter writer = new JsonWriter();
		writer.PrettyPrint = true;
		writer.WriteObjectStart();
		foreach (KeyValuePair<string, SaveValue> entry in m_Values)
		{
			writer.WritePropertyName(entry.Key);
			if (entry.Value.m_IsString)
			{
				writer.Write(entry.Value.m_StringValue);
			}
			else
			{
				writer.Write(entry.Value.m_IntValue);
			}
		}
		writer.WriteObjectEnd();

		try
		{
			Directory.CreateDirectory(Path.GetDirectoryName(m_FilePath));
			// Written beside the file and then moved over it, so a write cut short never leaves
			// half a file.
			string tempPath = m_FilePath + ".tmp";
			File.WriteAllText(tempPath, writer.ToString());
			if (File.Exists(m_FilePath))
			{
				File.Delete(m_FilePath);
			}
			File.Move(tempPath, m_FilePath);
			m_Dirty = false;
		}
		catch (Exception e)
		{
			Log.ErrorOut("SaveData::CommitToDisk - could not write " + m_FilePath + ": " + e.Message);
		}
	}

	/// <summary>
	/// Reads the file the first time the store is used, and again if the data folder has changed
	/// since. A missing file is an empty store; an unreadable one is logged and left alone on
	/// disk until the next write.
	/// </summary>
	private static void Load()
	{
		string filePath = Path.Combine(Application.persistentDataPath, kFileName);
		if (filePath == m_FilePath)
		{
			return;
		}

		m_FilePath = filePath;
		m_Values.Clear();
		m_Dirty = false;

		if (!File.Exists(filePath))
		{
			Log.DebugOut("SaveData::Load - no save data yet at " + filePath);
			return;
		}

		try
		{
			JsonData data = JsonMapper.ToObject(File.ReadAllText(filePath));
			ReadValues(data);
			Log.DebugOut("SaveData::Load - " + m_Values.Count + " values from " + filePath);
		}
		catch (Exception e)
		{
			Log.ErrorOut("SaveData::Load - could not read " + filePath + ": " + e.Message);
		}
	}

	/// <summary>
	/// Copies the ints and strings of a JSON object into the store; numbers with a fraction are
	/// cut to ints, other kinds of value are skipped. Returns how many values were taken.
	/// </summary>
	private static int ReadValues(JsonData data)
	{
		int count = 0;
		if (data == null || !data.IsObject)
		{
			return count;
		}

		foreach (string key in data.Keys)
		{
			JsonData value = data[key];
			if (value == null)
			{
				continue;
			}
			if (value.IsString)
			{
				m_Values[key] = new SaveValue((string)value);
			}
			else if (value.IsInt)
			{
				m_Values[key] = new SaveValue((int)value);
			}
			else if (value.IsLong)
			{
				m_Values[key] = new SaveValue((int)(long)value);
			}
			else if (value.IsDouble)
			{
				m_Values[key] = new SaveValue((int)(double)value);
			}
			else
			{
				continue;
			}
			count++;
		}
		return count;
	}

	/// <summary>
	/// The player's account as the server sends it at the end of a sync; its "save" object holds
	/// the values that were saved to the server (ServerMan.SaveValue), already merged there, so
	/// they replace the local ones.
	/// </summary>
	private static void OnSaveDataReceived(JsonData data)
	{
		if (data == null || !data.IsObject || !data.Keys.Contains("save"))
		{
			return;
		}

		Load();
		int count = ReadValues(data["save"]);
		Log.DebugOut("SaveData::OnSaveDataReceived - " + count + " values from the server");
		if (count > 0)
		{
			m_Dirty = true;
			CommitToDisk();
		}

		// Tell everyone that the save data may have changed
		EventMan.OnSaveDataUpdated();
	}
}
