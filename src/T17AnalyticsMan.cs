#define ENABLE_LOGGING

using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Xml.Serialization;

using ChartboostSDK;

// Add this to the main scene as a global game object (has the instance property and survives across scenes)
public class T17AnalyticsMan : MonoBehaviour
{
	// protected variables
	private ArrayList	_eventsBuffer = null;
	private ArrayList	_sendBuffer   = null;
	private float		_sendInterval = 30;
	private string		_deviceID     = "deviceid";
	private string		_sessionID    = "sessionid";

	// property
	private static T17AnalyticsMan m_Instance = null;
	/// <summary>
	/// Stays null until the first instance's Awake has run, so callers reached earlier get null.
	/// </summary>
	public static T17AnalyticsMan Instance
	{
		get{ return m_Instance;}
	}

	// MonoBehaviour functions
	void Awake()
	{
		// initialise variables
		if(m_Instance == null)
		{
			m_Instance = this;
			DontDestroyOnLoad(this.gameObject);
		}
		else
		{
			// A second copy, such as one from a reloaded scene, removes itself and skips
			// initialising, so only one send coroutine ever runs.
			Destroy(this.gameObject);
			return;
		}

		_deviceID     = SystemInfo.deviceUniqueIdentifier;
		// The session ID hashes the device ID, so it must be computed after _deviceID is set
		// above.
		_sessionID    = CalculateUniqueID();
		_eventsBuffer = new ArrayList(64);
		_sendBuffer   = new ArrayList(64);
	}

	void Start()
	{
		// delegates
		StartCoroutine(SendBufferedEvents());
	}

	void OnEnable()
	{
		EventMan.m_NewSessionStartedEvent += NewSessionStartedEvent;
	}

	void OnDisable()
	{
		EventMan.m_NewSessionStartedEvent -= NewSessionStartedEvent;
	}

	// public functions
	public void RegisterEvent(string eventType, string eventName, Hashtable eventParameters = null)
	{
		// add all the event properties to a hashtable in a known order ( type, name, sessionID, timestamp, param1 ... paramN )
		Hashtable hash = new Hashtable(8);
		hash["Type"]      = eventType;
		hash["Name"]      = eventName;
		hash["SessionID"] = _sessionID;
		hash["Timestamp"] = GetTimeUTC();
		if(eventParameters != null)
		{
			foreach(DictionaryEntry entry in eventParameters)
			{
				string key   = entry.Key as string;
				// Parameter values are stored as strings. A null value throws here. Hashtable.Add
				// also throws if a key repeats Type, Name, SessionID, Timestamp or an earlier
				// parameter.
				string value = entry.Value.ToString();
				hash.Add(key, value);
			}
		}

		// add the event to our buffer
		_eventsBuffer.Add(hash);
	}

	// private functions
	private IEnumerator SendBufferedEvents()
	{
		while(true)
		{
			Log.DebugOut("T17AnalyticsMan::SendBufferedEvents - waiting " + _sendInterval + " seconds");

			// wait for the send interval
			yield return new WaitForSeconds(_sendInterval);

			// try to send the events
			if( (string.IsNullOrEmpty(OnlineDirectoryService.AnalyticURL) == false) &&
				(_eventsBuffer.Count > 0) )
			{
				// clone data and serialise it into json format
				_sendBuffer = _eventsBuffer.Clone() as ArrayList;
				// Events registered while the request is in flight go into the now empty buffer
				// and wait for a later interval.
				_eventsBuffer.Clear();
				string json = CBJSON.Serialize(_sendBuffer);
				// convert to utf-8 encoded byte array
				byte[] postData = Encoding.UTF8.GetBytes(json);
				// the path the request will take for encryption
				Uri uri = new Uri(OnlineDirectoryService.AnalyticURL + "/" + "FlockersMob".ToLower() + "/event/" + OnlineAccountMan.instance.player.id);

				// request 
				Encryption.RequestInfo request;
				request.m_Data          = postData;
				request.m_HttpVerb      = "post";
				request.m_UriHost       = uri.Host;
				request.m_UriPath       = uri.PathAndQuery;
				// The device ID and a generated part, joined by a dot; the same value is sent in
				// the Api-Transaction header.
				request.m_TransactionID = _deviceID + "." + Encryption.GenerateTransactionID();
	  			
				string signature;
				string timestamp;

				// The signature covers host, path, verb and data. The headers must carry the
				// timestamp returned here, or the request will not match it.
				Encryption.GetRequestSignature(request, out signature, out timestamp);

				Dictionary<string, string> headers = new Dictionary<string, string>();
				headers["Api-Client"]      = "YOUR_API_CLIENT_ID";
				headers["Api-Platform"]    = "google";
				headers["Api-Timestamp"]   = timestamp;
				headers["Api-Version"]     = 1.2f.ToString();
				headers["Api-Title"]       = "FlockersMob".ToLower();
				headers["Api-Transaction"] = request.m_TransactionID;
				headers["Api-Signature"]   = signature;

				Log.DebugOut("T17AnalyticsMan::SendBufferedEvents - sending " + _sendBuffer.Count + " events");

				// start a web request
				WWW www = new WWW(uri.AbsoluteUri, postData, headers);
				yield return www;

				// check the result
				if(string.IsNullOrEmpty(www.error))
				{
					Log.DebugOut("T17AnalyticsMan::SendBufferedEvents - successful");
				}
				else
				{
					// On failure the unsent events are appended after any registered meanwhile, so
					// they are retried on the next interval.
					_eventsBuffer.AddRange(_sendBuffer); // include any newly added events since we started a web request
					Log.DebugOut("T17AnalyticsMan::SendBufferedEvents - failed, error = " + www.error);
				}

				// empty the send buffer
				_sendBuffer.Clear();
			}
		}
	}

	private string GetTimeUTC()
	{
		// Day first, no leading zeros on day and month, 12-hour clock with an AM/PM marker, always
		// UTC.
		return System.DateTime.UtcNow.ToString("d/M/yyyy hh:mm:ss tt");
	}

	private string CalculateUniqueID()
	{
		// Gives 32 lowercase hex characters. Two calls on one device within the same second give
		// the same ID.
		MD5CryptoServiceProvider md5Hash = new MD5CryptoServiceProvider();

		// compute hash
		byte[] data = md5Hash.ComputeHash(Encoding.Default.GetBytes(GetTimeUTC() + _deviceID));

		// create a new string builder object
		StringBuilder builder = new StringBuilder();
		
		// loop through each byte of the hashed data and format each one as a hexadecimal string 
		for(int i = 0; i < data.Length; i++)
		{ 
			builder.Append(data[i].ToString("x2")); 
		} 

		return builder.ToString();
	}

	private void NewSessionStartedEvent()
	{
		Log.DebugOut("T17AnalyticsMan::NewSessionStartedEvent");
		// Events already buffered keep the old ID, because it was copied into them when they were
		// registered.
		_sessionID = CalculateUniqueID();
	}
}
