/*
 * Runs the end-of-level results display as a timed state machine. Start reads the last level
 * result from PlayerProgressMan, fills the header and the sheep and time score labels, hides the
 * currency widgets, hides in-level UI, and enters InitialDelay. Each frame, Update calls the
 * current state's update method, which waits until RealTime.time reaches m_Timer and then calls
 * SetState. SetState runs the matching Enter method, which sets the next deadline or skips
 * straight to a later state. The public methods restart the level, return to the map, or open a
 * share popup.
 */
using System;
using UnityEngine;

public class ResultsScreen : MonoBehaviour, MenuScene.IBackButton
{
	/// <summary>
	/// Pairs the unlit and lit sprite for one star slot; LightUpStar hides the first and shows the
	/// second.
	/// </summary>
	[Serializable]
	public struct StarSprite
	{
		public UISprite m_UnlitSprite;
		public UISprite m_LitSprite;
	}

	/// <summary>
	/// Invalid is the default value of m_State, so the first SetState(InitialDelay) from Start is
	/// not dropped by the same-state check.
	/// </summary>
	private enum State
	{
		Invalid,
		InitialDelay,
		ShowResult,
		ShowStars,
		ShowGoldStar,
		TotalScore,
		ShowCurrency,
		GlowDelay,
		Done
	}

	/// <summary>
	/// Indexed by the same star index as m_AchievedStars; LightUpStar ignores indices past the end
	/// of this array.
	/// </summary>
	public ResultsScreen.StarSprite[] m_StarSprites;
	public UISprite m_GoldenFleeceSprite;
	public UISprite m_HeaderPanel;
	public UISprite m_BackgroundPanel;
	public UILabel m_ResultLabel;
	public UILabel m_SheepScoreLabel;
	public UILabel m_TimeScoreLabel;
	public UILabel m_TotalScoreLabel;
	public UISprite m_CurrencySprite;
	public UILabel m_CurrencyLabel;
	public GameObject m_CurrencyAnimationObject;
	[Header("Success Colours")]
	[SerializeField]
	public Color m_HeaderTextSuccessColour = new Color(0.2f, 1f, 0f);
	[SerializeField]
	public Color m_HeaderGlowSuccessColour = new Color(0.2f, 1f, 0f);
	[SerializeField]
	public Color m_HeaderParticleSuccessColour = new Color(0.2f, 1f, 0f);
	[Header("Failure Colours")]
	[SerializeField]
	public Color m_HeaderTextFailColour = new Color(0.97f, 0.18f, 0.18f);
	[SerializeField]
	public Color m_HeaderGlowFailColour = new Color(0.97f, 0.18f, 0.18f);
	[SerializeField]
	public Color m_HeaderParticleFailColour = new Color(0.97f, 0.18f, 0.18f);
	public UIButton m_ShareButton;
	public GameObject m_ShareCurrencyIcon;
	public UISprite m_HeaderPanelGlow;
	public UITweener m_LeaderboardGlowTween;
	/// <summary>
	/// Read once in Start; every state reads its values from this snapshot.
	/// </summary>
	private PlayerProgressMan.LevelResult m_LevelResult;
	private ResultsScreen.State m_State;
	/// <summary>
	/// Holds an absolute RealTime.time deadline, not a remaining duration.
	/// </summary>
	private float m_Timer;
	/// <summary>
	/// Index of the achieved star currently being lit; it is -1 before FindNextStarToShow first
	/// runs.
	/// </summary>
	private int m_StarShowIndex;
	/// <summary>
	/// The total-score count-up moves m_CurrentScore toward m_TargetScore at m_ScoreIncPerSec.
	/// </summary>
	private float m_CurrentScore;
	private float m_TargetScore;
	private float m_ScoreIncPerSec;
	[Header("Timings")]
	public float kInitialDelay = 0.2f;
	public float kHeaderFinishDelay = 0.05f;
	public float kTimeBetweenStars = 0.05f;
	public float kGoldenSheepDelay = 0.6f;
	public float kTimeTotalScoreDelay = 0.75f;
	public float kHighScoreCountTimeSecs = 1.25f;
	public float kTimeCurrencyDelay = 0.75f;
	public float kLeaderboardGlowDelay = 0.5f;
	[Header("Sounds")]
	public AudioClip completeSound;
	public AudioClip failedSound;
	/// <summary>
	/// When the level is passed, this array is indexed by the number of achieved stars; when it is
	/// failed, entry 0 is used.
	/// </summary>
	public AudioClip[] m_loopingSounds;

	private void Start()
	{
		this.m_LevelResult = PlayerProgressMan.Instance.LastLevelResult;
		// Star 0 doubles as the pass/fail flag throughout this class.
		bool levelPassed = this.m_LevelResult.m_AchievedStars[0];
		this.SetLabelText(this.m_ResultLabel, TextMan.Instance.GetText((!levelPassed) ? "FE.LevelFailed" : "FE.LevelCompleted"));
		this.SetLabelColour(this.m_ResultLabel, (!levelPassed) ? this.m_HeaderTextFailColour : this.m_HeaderTextSuccessColour);
		MeshRenderer[] headerRenderers = this.m_HeaderPanel.GetComponentsInChildren<MeshRenderer>(true);
		int i = 0;
		int count = headerRenderers.Length;
		while (i < count)
		{
			MeshRenderer meshRenderer = headerRenderers[i];
			// Reading .material gives each renderer its own material instance, so the tint does
			// not change the shared asset.
			meshRenderer.material.SetColor("_Color", (!levelPassed) ? this.m_HeaderParticleFailColour : this.m_HeaderParticleSuccessColour);
			i++;
		}
		this.SetLabelValue(this.m_SheepScoreLabel, this.m_LevelResult.GetSheepScore(), string.Empty);
		this.SetLabelValue(this.m_TimeScoreLabel, this.m_LevelResult.GetTimeScore(), string.Empty);
		// The total starts at 0 and is counted up later in the TotalScore state.
		this.SetLabelValue(this.m_TotalScoreLabel, 0, TextMan.Instance.GetText("FE.TotalColon") + " ");
		this.SetWidgetActive(this.m_CurrencyLabel, false);
		this.SetWidgetActive(this.m_CurrencySprite, false);
		this.UpdateShareButton();
		this.SetState(ResultsScreen.State.InitialDelay);
		if (HudMan.Instance != null)
		{
			// Time is slowed only when a HUD exists. The state timers use RealTime, so the delays
			// here are not tied to Time.timeScale.
			Time.timeScale = 0.5f;
		}
		if (AbilityBar.Instance != null)
		{
			AbilityBar.Instance.HideAbilityBar();
		}
		if (AbilityGradientBar.Instance != null)
		{
			AbilityGradientBar.Instance.Hide();
		}
		if (PauseButtonHandler.Instance != null)
		{
			PauseButtonHandler.Instance.Hide();
		}
		if (HelpButton.instance)
		{
			HelpButton.instance.Hide();
		}
		if (MusicPlayerMan.Instance != null)
		{
			MusicPlayerMan.Instance.StopMusic();
			MusicPlayerMan.Instance.Pause(false);
		}
		LeaderboardViewer leaderboardViewer = base.GetComponentInChildren<LeaderboardViewer>();
		if (leaderboardViewer != null)
		{
			// The level number is -1 when no "CurrentLevel" value is saved.
			leaderboardViewer.levelNumber = SaveData.GetInt("CurrentLevel", -1);
		}
	}

	private void Update()
	{
		switch (this.m_State)
		{
		case ResultsScreen.State.InitialDelay:
			this.UpdateState_InitialDelay();
			break;
		case ResultsScreen.State.ShowResult:
			this.UpdateState_ShowResult();
			break;
		case ResultsScreen.State.ShowStars:
			this.UpdateState_ShowStars();
			break;
		case ResultsScreen.State.ShowGoldStar:
			this.UpdateState_ShowGoldStar();
			break;
		case ResultsScreen.State.TotalScore:
			this.UpdateState_TotalScore();
			break;
		case ResultsScreen.State.ShowCurrency:
			this.UpdateState_ShowCurrency();
			break;
		case ResultsScreen.State.GlowDelay:
			this.UpdateState_GlowDelay();
			break;
		case ResultsScreen.State.Done:
			this.UpdateState_Done();
			break;
		}
		this.UpdateShareButton();
	}

	/// <summary>
	/// The early return stops an Enter method from running twice. Enter methods can call SetState
	/// again to skip a state. For example, ShowStars with no achieved stars goes straight to
	/// TotalScore and never reaches ShowGoldStar.
	/// </summary>
	private void SetState(ResultsScreen.State newState)
	{
		if (this.m_State == newState)
		{
			return;
		}
		this.m_State = newState;
		switch (this.m_State)
		{
		case ResultsScreen.State.InitialDelay:
			this.EnterState_InitialDelay();
			break;
		case ResultsScreen.State.ShowResult:
			this.EnterState_ShowResult();
			break;
		case ResultsScreen.State.ShowStars:
			this.EnterState_ShowStars();
			break;
		case ResultsScreen.State.ShowGoldStar:
			this.EnterState_ShowGoldStar();
			break;
		case ResultsScreen.State.TotalScore:
			this.EnterState_TotalScore();
			break;
		case ResultsScreen.State.ShowCurrency:
			this.EnterState_ShowCurrency();
			break;
		case ResultsScreen.State.GlowDelay:
			this.EnterState_GlowDelay();
			break;
		case ResultsScreen.State.Done:
			this.EnterState_Done();
			break;
		}
	}

	private void EnterState_InitialDelay()
	{
		Log.DebugOut("ResultsScreen::EnterState_InitialDelay");
		this.m_Timer = RealTime.time + this.kInitialDelay;
	}

	private void UpdateState_InitialDelay()
	{
		if (RealTime.time >= this.m_Timer)
		{
			// Plays this object's own clip once, and only if one is assigned.
			if (base.audio != null && base.audio.clip != null)
			{
				base.audio.Play();
			}
			this.SetState(ResultsScreen.State.ShowResult);
		}
	}

	private void EnterState_ShowResult()
	{
		Log.DebugOut("ResultsScreen::EnterState_ShowResult");
		this.m_Timer = RealTime.time;
		// Without a header panel, the result step is skipped entirely.
		if (this.m_HeaderPanel == null)
		{
			this.SetState(ResultsScreen.State.ShowStars);
			return;
		}
		this.m_HeaderPanel.gameObject.SetActive(true);
		// The deadline is the finish delay plus the header tween's duration. For example, 0.05 + a
		// 0.5 s tween gives 0.55 s.
		this.m_Timer = RealTime.time + this.kHeaderFinishDelay;
		UITweener tween = this.m_HeaderPanel.gameObject.GetComponent<UITweener>();
		if (tween)
		{
			this.m_Timer += tween.duration;
		}
		// The result sound and the looping-music choice happen only when a MusicPlayerMan exists.
		if (MusicPlayerMan.Instance != null)
		{
			if (this.m_LevelResult.m_AchievedStars[0])
			{
				base.audio.PlayOneShot(this.completeSound, 0.4f);
			}
			else
			{
				base.audio.PlayOneShot(this.failedSound, 0.4f);
			}
			if (MusicPlayerMan.Instance != null)
			{
				MusicPlayerMan.Instance.StartMusic();
			}
			if (this.m_loopingSounds != null)
			{
				if (this.m_LevelResult.m_AchievedStars[0])
				{
					// Counts the achieved stars to pick a loop. For example, [true, true, false]
					// gives 2, which plays m_loopingSounds[2] if the array has at least 3 entries;
					// otherwise no pending music is set.
					int starCount = 0;
					for (int i = 0; i < (int)PlayerProgressMan.LevelStarTypes.kTotalStarTypes; i++)
					{
						if (this.m_LevelResult.m_AchievedStars[i])
						{
							starCount++;
						}
					}
					if (starCount < this.m_loopingSounds.Length)
					{
						MusicPlayerMan.SetPendingMusic(this.m_loopingSounds[starCount], 0f);
					}
				}
				else if (0 < this.m_loopingSounds.Length)
				{
					MusicPlayerMan.SetPendingMusic(this.m_loopingSounds[0], 0f);
				}
			}
		}
	}

	private void UpdateState_ShowResult()
	{
		// Also waits until the header object is active in the hierarchy before moving on.
		if (RealTime.time >= this.m_Timer && this.m_HeaderPanel.gameObject.activeInHierarchy)
		{
			this.SetState(ResultsScreen.State.ShowStars);
		}
	}

	private void EnterState_ShowStars()
	{
		Log.DebugOut("ResultsScreen::EnterState_ShowStars");
		this.m_Timer = RealTime.time;
		// Starting at -1 lets the pre-increment in FindNextStarToShow begin at star 0.
		this.m_StarShowIndex = -1;
		if (!this.FindNextStarToShow())
		{
			this.SetState(ResultsScreen.State.TotalScore);
		}
	}

	private void UpdateState_ShowStars()
	{
		if (RealTime.time >= this.m_Timer)
		{
			this.m_Timer = RealTime.time + this.kTimeBetweenStars;
			// m_Timer was set to the current time on entry, so the first star lights at once. Each
			// later star waits kTimeBetweenStars plus the previous lit sprite's tween duration.
			// After the last star is lit, ShowGoldStar sets its own delay.
			UITweener tween = (this.m_StarSprites != null && this.m_StarShowIndex < this.m_StarSprites.Length) ? this.m_StarSprites[this.m_StarShowIndex].m_LitSprite.gameObject.GetComponent<UITweener>() : null;
			if (tween)
			{
				this.m_Timer += tween.duration;
			}
			this.LightUpStar(this.m_StarShowIndex);
			if (!this.FindNextStarToShow())
			{
				this.SetState(ResultsScreen.State.ShowGoldStar);
			}
		}
	}

	private void EnterState_ShowGoldStar()
	{
		Log.DebugOut("ResultsScreen::EnterState_ShowGoldStar");
		this.m_Timer = RealTime.time + this.kGoldenSheepDelay;
		// This state is skipped when there is no sprite or the golden fleece was not collected.
		if (this.m_GoldenFleeceSprite == null || !this.m_LevelResult.m_CollectedGoldenFleece)
		{
			this.SetState(ResultsScreen.State.TotalScore);
		}
	}

	private void UpdateState_ShowGoldStar()
	{
		if (RealTime.time >= this.m_Timer)
		{
			if (this.m_GoldenFleeceSprite != null)
			{
				this.SetWidgetActive(this.m_GoldenFleeceSprite, true);
				if (this.m_GoldenFleeceSprite.audio != null)
				{
					this.m_GoldenFleeceSprite.audio.Play();
				}
			}
			if (this.m_BackgroundPanel != null)
			{
				// Rewinds and replays the background tween as a flourish.
				UITweener tween = this.m_BackgroundPanel.gameObject.GetComponent<UITweener>();
				if (tween)
				{
					tween.ResetToBeginning();
					tween.PlayForward();
				}
			}
			this.SetState(ResultsScreen.State.TotalScore);
		}
	}

	private void EnterState_TotalScore()
	{
		Log.DebugOut("ResultsScreen::EnterState_TotalScore");
		this.m_Timer = RealTime.time + this.kTimeTotalScoreDelay;
		this.m_CurrentScore = 0f;
		this.m_TargetScore = this.m_LevelResult.GetOverallScore();
		// Sets the rate so the count-up lasts kHighScoreCountTimeSecs after the delay. For
		// example, a target of 5000 over 1.25 s gives 4000 per second.
		this.m_ScoreIncPerSec = (this.m_TargetScore - this.m_CurrentScore) / this.kHighScoreCountTimeSecs;
		// A target of 0 skips the count-up, and the label keeps the 0 set in Start.
		if (this.m_TargetScore < float.Epsilon)
		{
			this.SetState(ResultsScreen.State.ShowCurrency);
		}
	}

	private void UpdateState_TotalScore()
	{
		if (RealTime.time >= this.m_Timer)
		{
			if (this.m_TotalScoreLabel && this.m_TotalScoreLabel.audio && !this.m_TotalScoreLabel.audio.isPlaying)
			{
				this.m_TotalScoreLabel.audio.Play();
			}
			// An overshoot is clamped to the target before the state changes. The label below is
			// still written in the same call, so it ends on the exact total.
			this.m_CurrentScore += this.m_ScoreIncPerSec * RealTime.deltaTime;
			if (this.m_CurrentScore > this.m_TargetScore)
			{
				this.m_CurrentScore = this.m_TargetScore;
				if (this.m_TotalScoreLabel && this.m_TotalScoreLabel.audio)
				{
					this.m_TotalScoreLabel.audio.Stop();
				}
				this.SetState(ResultsScreen.State.ShowCurrency);
			}
			this.SetLabelValue(this.m_TotalScoreLabel, Mathf.RoundToInt(this.m_CurrentScore), TextMan.Instance.GetText("FE.TotalColon") + " ");
			// The label turns yellow once the counted value passes the previous high score. For
			// example, with 3000 it changes on the first frame the count exceeds 3000.
			if (this.m_CurrentScore > this.m_LevelResult.m_PreviousHighscore)
			{
				this.SetLabelColour(this.m_TotalScoreLabel, new Color(0.96f, 0.96f, 0f));
			}
		}
	}

	private void EnterState_ShowCurrency()
	{
		Log.DebugOut("ResultsScreen::EnterState_ShowCurrency");
		// "{0:n0}" adds group separators and drops decimals. For example, 12345 shows as "12,345"
		// in a culture that uses commas.
		this.m_CurrencyLabel.text = string.Format("{0:n0}", this.m_LevelResult.m_CurrencyEarned);
		this.m_Timer = RealTime.time + this.kTimeCurrencyDelay;
	}

	private void UpdateState_ShowCurrency()
	{
		if (RealTime.time >= this.m_Timer)
		{
			this.SetWidgetActive(this.m_CurrencySprite, true);
			this.SetWidgetActive(this.m_CurrencyLabel, true);
			// The currency animation plays only when some currency was earned.
			if (this.m_LevelResult.m_CurrencyEarned > 0 && this.m_CurrencyAnimationObject != null)
			{
				this.m_CurrencyAnimationObject.SetActive(true);
			}
			if (this.m_CurrencyLabel && this.m_CurrencyLabel.audio)
			{
				this.m_CurrencyLabel.audio.Play();
			}
			if (this.m_BackgroundPanel != null)
			{
				UITweener tween = this.m_BackgroundPanel.gameObject.GetComponent<UITweener>();
				if (tween)
				{
					tween.ResetToBeginning();
					tween.PlayForward();
				}
			}
			this.SetState(ResultsScreen.State.GlowDelay);
		}
	}

	private void EnterState_GlowDelay()
	{
		Log.DebugOut("ResultsScreen::EnterState_GlowDelay");
		this.m_Timer = RealTime.time + this.kLeaderboardGlowDelay;
	}

	private void UpdateState_GlowDelay()
	{
		if (RealTime.time >= this.m_Timer)
		{
			if (this.m_LeaderboardGlowTween != null)
			{
				this.m_LeaderboardGlowTween.ResetToBeginning();
				this.m_LeaderboardGlowTween.PlayForward();
			}
			this.SetState(ResultsScreen.State.Done);
		}
	}

	private void EnterState_Done()
	{
		Log.DebugOut("ResultsScreen::EnterState_Done");
	}

	private void UpdateState_Done()
	{
	}

	/// <summary>
	/// Advances m_StarShowIndex past unachieved stars. It returns true on an achieved star and
	/// false once it reaches kTotalStarTypes. For example, with [true, false, true], successive
	/// calls land on 0, then 2, then return false at 3.
	/// </summary>
	private bool FindNextStarToShow()
	{
		while (true)
		{
			this.m_StarShowIndex++;
			if (this.m_StarShowIndex >= (int)PlayerProgressMan.LevelStarTypes.kTotalStarTypes)
			{
				return false;
			}
			if (this.m_LevelResult.m_AchievedStars[this.m_StarShowIndex])
			{
				return true;
			}
		}
	}

	private void LightUpStar(int index)
	{
		// Rejects -1 and indices past the sprite array, so a star type with no sprite is silently
		// skipped.
		if (this.m_StarSprites != null && index >= 0 && index < this.m_StarSprites.Length)
		{
			this.SetWidgetActive(this.m_StarSprites[index].m_UnlitSprite, false);
			this.SetWidgetActive(this.m_StarSprites[index].m_LitSprite, true);
			if (this.m_StarSprites[index].m_LitSprite && this.m_StarSprites[index].m_LitSprite.audio)
			{
				this.m_StarSprites[index].m_LitSprite.audio.Play();
			}
		}
	}

	private void SetWidgetActive(UIWidget widget, bool active)
	{
		// Unity's bool conversion treats a destroyed widget as false, so destroyed widgets are
		// skipped.
		if (widget && widget.gameObject)
		{
			widget.gameObject.SetActive(active);
		}
	}

	private void SetLabelText(UILabel label, string text)
	{
		if (label)
		{
			label.text = text;
		}
	}

	private void SetLabelValue(UILabel label, int value, string prefix = "")
	{
		if (label)
		{
			label.text = prefix + value.ToString();
		}
	}

	private void SetLabelColour(UILabel label, Color colour)
	{
		if (label)
		{
			label.color = colour;
		}
	}

	/// <summary>
	/// The first time no shares are left, this disables the button, hides the currency icon and
	/// tints the child sprites with the disabled colour. After that, the isEnabled check returns
	/// early on every later frame.
	/// </summary>
	private void UpdateShareButton()
	{
		if (this.m_ShareButton == null)
		{
			return;
		}
		if (!this.m_ShareButton.isEnabled)
		{
			return;
		}
		if (ShareMan.Instance.GetNumSharesAvailable() == 0)
		{
			this.m_ShareButton.isEnabled = false;
			this.m_ShareCurrencyIcon.SetActive(false);
			UISprite[] sprites = this.m_ShareButton.GetComponentsInChildren<UISprite>();
			if (sprites != null && sprites.Length > 0)
			{
				int i = 0;
				int count = sprites.Length;
				while (i < count)
				{
					UISprite sprite = sprites[i];
					// Skips the button's own sprite so that only its child sprites are tinted.
					if (sprite.gameObject != this.m_ShareButton.gameObject)
					{
						sprite.color = this.m_ShareButton.disabledColor;
					}
					i++;
				}
			}
		}
	}

	/// <summary>
	/// Resumes the paused HUD and music and resets level achievement flags, then reloads the
	/// current scene.
	/// </summary>
	public void RestartLevel()
	{
		Log.DebugOut("ResultsScreen::RestartLevel - re-loading level");
		if (HudMan.Instance != null)
		{
			HudMan.Instance.SoftUnPause();
		}
		if (MusicPlayerMan.Instance != null)
		{
			MusicPlayerMan.Instance.Unpause();
			MusicPlayerMan.Instance.StartMusic();
		}
		if (AchievementsMan.Instance != null)
		{
			AchievementsMan.Instance.ResetLevelSpecificAchievementsFlags();
		}
		GC.Collect();
		Application.LoadLevel(Application.loadedLevel);
	}

	public void ReturnToMapScreen()
	{
		Log.DebugOut("ResultsScreen::ReturnToMapScreen - loading frontend map screen");
		if (HudMan.Instance != null)
		{
			HudMan.Instance.SoftUnPause();
		}
		if (MusicPlayerMan.Instance != null)
		{
			MusicPlayerMan.Instance.Unpause();
			MusicPlayerMan.Instance.StartMusic();
			// Clears any results loop queued in EnterState_ShowResult before the map scene loads.
			MusicPlayerMan.SetPendingMusic(null, 0f);
		}
		Application.LoadLevel("FrontendMapScreen");
	}

	public void OnBackButton()
	{
		this.ReturnToMapScreen();
	}

	/// <summary>
	/// Shows the share popup when logged in to Facebook, otherwise a login prompt.
	/// </summary>
	public void ShareWithFriends()
	{
		if (OnlineAccountMan.instance.IsLoggedInToFacebook())
		{
			MenuScene.Instance.CreatePopup("Popups/SharePopUp", false);
		}
		else
		{
			MenuScene.Instance.CreatePopup("Popups/LoginToSharePopUp", false);
		}
	}
}
