/*
 * Persistent single-instance frontend controller that tracks whether the player is in the game and
 * shows store prompts. Once a MenuScene exists, Update shows a new-version popup once while the
 * player is outside the game, and runs the rate-app check on that first frame. The rate-app check
 * stores a time seven days ahead. Once that time has passed, it offers a yes/no popup whose no
 * callback schedules another seven days, and rating marks the app as rated.
 */
using UnityEngine;
using System;
public class FrontendMan : MonoBehaviour
{
	private enum FrontendManFlags : uint
	{
		InTheGame = (1 << 0),
		PopUpActive = (1 << 1),
	}

	private bool m_bShowingNewVersionPopup = false;
    /// <summary>
    /// Starts with InTheGame set, but Awake clears it for the instance that is kept.
    /// </summary>
    private FlagsHelper m_FrontendManStatus = new FlagsHelper((uint)FrontendManFlags.InTheGame);
	private bool m_CheckRateAppPopup = true;

	#region Singleton
	private static FrontendMan m_Instance = null;
	public static FrontendMan Instance
	{
		get{ return m_Instance; }
	}
	#endregion
	
	private void Awake()
	{
		if(m_Instance == null)
		{
			m_Instance = this;
			DontDestroyOnLoad(gameObject);
			SetInGameState(false);
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	void Start()
	{
	}

	private void Update()
	{
		if(!MenuScene.Exists())
			return;
		// m_bShowingNewVersionPopup is only ever set to true, so this popup appears once per run.
		if(ServerMan.NewAppVersionAvailable && !AreWeInGame() && !m_bShowingNewVersionPopup)
		{
			MenuScene.Instance.CreateGenericPopup(TextMan.Instance.GetText("FEText.NewVersionTitle"), 
			                                      TextMan.Instance.GetText("FEText.NewVersion"), 
												  GenericPopupScript.PopupStyle.Okay, 
												  OnClickedGetNewVersion, 
												  null,
												  GenericPopupScript.CloseFlags.None);

			m_bShowingNewVersionPopup = true;
		}

		if(m_CheckRateAppPopup)
		{
			CheckRateApp();
			m_CheckRateAppPopup = false;
		}
	}

	private void OnClickedGetNewVersion()
	{
		string appURL = AppConfigData.Instance.GetStoreLink(AppConfigData.StoreLinkType.Store);

		if(string.IsNullOrEmpty(appURL) == false)
		{
			Application.OpenURL(appURL);
		}
	}

	public void CheckRateApp()
	{
		if(SaveData.GetInt("RatedApp", 0) == 0)
		{
			bool bSetNewTime = true;
			string rateAppTime = SaveData.GetString("RateAppTime", string.Empty);

			// An empty or unparsable string leaves bSetNewTime true, so a first run only schedules
			// the prompt a week ahead.
			if(rateAppTime != string.Empty)
			{
				long lBinaryTime = 0L;
				long.TryParse(rateAppTime, out lBinaryTime);

				if(lBinaryTime != 0L)
				{
					bSetNewTime = false;
					DateTime scheduledTime = DateTime.FromBinary(lBinaryTime);

					// When the time is due, the stored time is left unchanged here; only the no
					// callback stores a new one.
					if(DateTime.Compare(DateTime.Now, scheduledTime) >= 0)
					{
						MenuScene.Instance.CreateGenericPopup(TextMan.Instance.GetText("FEText.RateAppTitle"), 
						                                      TextMan.Instance.GetText("FEText.RateApp"), 
						                                      GenericPopupScript.PopupStyle.YesNo, 
						                                      OnClickedRateApp, 
						                                      SetRateAppTime,
						                                      GenericPopupScript.CloseFlags.YesButton | GenericPopupScript.CloseFlags.NoButton);
					}
					else
					{
						Log.DebugLorveza("Not time to rate the app yet. Next scheduled time is " + scheduledTime.ToString());
					}
				}
			}

			if(bSetNewTime)
			{
				SetRateAppTime();
			}
		}
		else
		{
			Log.DebugLorveza("Already rated the app!");
		}
	}

	public void OnClickedRateApp()
	{
		string rateURL = AppConfigData.Instance.GetStoreLink(AppConfigData.StoreLinkType.RateApp);

		if(string.IsNullOrEmpty(rateURL) == false)
		{
			Application.OpenURL(rateURL);

			// The rated event fires only the first time the app is marked as rated.
			if(SaveData.GetInt("RatedApp", 0) == 0)
			{
				SaveData.SetInt("RatedApp", 1, true);
				EventMan.OnRatedTheApp();
			}

			AnalyticsHelper.RegisterRateGameClicked();
		}
	}

	private void SetRateAppTime()
	{
		DateTime nextTime = DateTime.Now.AddDays(7.0);
		// ToBinary keeps the DateTime Kind, so FromBinary in CheckRateApp gets back the same local
		// time.
		long lBinaryTime = nextTime.ToBinary();
		string timeString = lBinaryTime.ToString();

		Log.DebugLorveza("Setting the next time to rate the app to " + nextTime.ToString());
		SaveData.SetString("RateAppTime", timeString, true);
	}

	public void SetInGameState(bool bInGame)
	{
		m_FrontendManStatus.SetFlag((uint)FrontendManFlags.InTheGame, bInGame);
	}
	
	public bool AreWeInGame()
    {
        return m_FrontendManStatus.IsFlagSet((uint)FrontendManFlags.InTheGame);
	}
}
